/*
 * Asks the receiver to drop one chunk, named by a 64-bit key that is written after the base header
 * and read back with ReadInt64. Process hands the key to the connection callbacks.
 */
using System.IO;

public class ChunkRemovePacket : NetPackage
{
	public long chunkKey;

	public ChunkRemovePacket()
	{
	}

	public ChunkRemovePacket(long _chunkKey)
	{
		chunkKey = _chunkKey;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.ChunkRemove;
	}

	public override void Read(BinaryReader _reader)
	{
		chunkKey = _reader.ReadInt64();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(chunkKey);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		// Without a world there is nothing to remove from, so the packet is ignored.
		if (_world == null)
		{
			return;
		}
		_netConnectionCallback.RemoveChunk(chunkKey);
	}

	public override int GetSizeInBytes()
	{
		return 4;
	}
}
