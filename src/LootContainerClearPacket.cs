/*
 * Tells the receiver that the loot container at a block position is now empty. The position goes
 * as three 32-bit integers after the base header. Process hands the coordinates to the callback's
 * LootContainerSetEmptyServer.
 */
using System.IO;
using UnityEngine;

public class LootContainerClearPacket : NetPackage
{
	public LootContainerClearPacket()
	{
	}

	public LootContainerClearPacket(Vector3i _pos)
	{
		this.pos = _pos;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.LootContainerSetEmpty;
	}

	public override void Read(BinaryReader _reader)
	{
		this.pos = new Vector3i(_reader.ReadInt32(), _reader.ReadInt32(), _reader.ReadInt32());
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(this.pos.x);
		_writer.Write(this.pos.y);
		_writer.Write(this.pos.z);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		_netConnectionCallback.LootContainerSetEmptyServer(this.pos.x, this.pos.y, this.pos.z);
	}

	public override int GetSizeInBytes()
	{
		return 12;
	}

	public Vector3i pos;
}
