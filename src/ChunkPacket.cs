/*
 * Carries one whole chunk over the network. Write puts the base header first and then the chunk.
 * Read fills the packet's chunk, taking one from the chunk pool if there is none. Process adds the
 * received chunk to the world's chunk cache while holding the cache's sync lock.
 */
using System.IO;

public class ChunkPacket : NetPackage
{
	public Chunk chunk;

	public ChunkPacket()
	{
	}

	public ChunkPacket(Chunk _chunk)
	{
		chunk = _chunk;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.Chunk;
	}

	public override void Read(BinaryReader _reader)
	{
		// A packet built with the parameterless constructor has no chunk yet, so one is allocated
		// before reading.
		if (chunk == null)
		{
			chunk = Chunk.Pool.AllocSync(true);
		}
		chunk.read(_reader, uint.MaxValue);
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		chunk.write(_writer, new byte[ChunkBlockStore.GetSaveBufferSize()]);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		chunk.NeedsRegeneration = true;
		lock (_world.ChunkCache.GetSyncRoot())
		{
			// The check and the add happen under one lock, so no other thread can add the same
			// coordinates between them; a duplicate is only logged and is not added.
			if (_world.ChunkCache.GetChunk(chunk.X, chunk.Z) != null)
			{
				UnityEngine.Debug.LogError(GetType().Name + ": chunk already loaded " + chunk);
			}
			else
			{
				_world.ChunkCache.AddChunk(chunk);
			}
		}
	}

	public override int GetSizeInBytes()
	{
		return 150000;
	}
}
