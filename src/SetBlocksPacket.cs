/*
 * Carries a list of block changes. The count goes as a 16-bit value, followed by each BlockPosType
 * writing itself. Process applies the list locally. On the server it first passes the same packet
 * on to clients.
 */
using System.IO;
using System.Collections.Generic;

public class SetBlocksPacket : NetPackage
{
	public SetBlocksPacket()
	{
	}

	public SetBlocksPacket(List<BlockPosType> _blockChanges)
	{
		this.blockChanges = _blockChanges;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.SetBlock;
	}

	public override void Read(BinaryReader _reader)
	{
		int num = (int)_reader.ReadInt16();
		this.blockChanges = new List<BlockPosType>();
		for (int i = 0; i < num; i++)
		{
			BlockPosType blockPosType = new BlockPosType();
			blockPosType.Read(_reader);
			this.blockChanges.Add(blockPosType);
		}
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		int count = this.blockChanges.Count;
		// Read takes this count back as an Int16 before reading that many entries.
		_writer.Write((short)count);
		for (int i = 0; i < count; i++)
		{
			this.blockChanges[i].Write(_writer);
		}
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (UnityEngine.Network.isServer)
		{
			// The server relays the packet before applying the changes itself.
			_netConnectionCallback.SetBlocksOnClients(-1, this);
		}
		_netConnectionCallback.ChangeBlocks(this.blockChanges);
	}

	public override int GetSizeInBytes()
	{
		return this.blockChanges.Count * 16;
	}

	private List<BlockPosType> blockChanges;
}
