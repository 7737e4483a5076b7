/*
 * Sends a simple remote call of a given type for one entity. The entity id goes as 32 bits and the
 * type as one byte. Process passes both, with true and the world's editor flag, to the callback's
 * SimpleRPC.
 */
using System.IO;

public class SimpleRpcPacket : NetPackage
{
	public SimpleRpcPacket()
	{
	}

	public SimpleRpcPacket(int _entityId, SimpleRPCType _type)
	{
		this.entityId = _entityId;
		this.type = _type;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.SimpleRPC;
	}

	public override void Read(BinaryReader _reader)
	{
		this.entityId = _reader.ReadInt32();
		this.type = (SimpleRPCType)_reader.ReadByte();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(this.entityId);
		_writer.Write((byte)this.type);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		_netConnectionCallback.SimpleRPC(this.entityId, this.type, true, _world.isEditor);
	}

	public override int GetSizeInBytes()
	{
		return 10;
	}

	public int entityId;
	public SimpleRPCType type;
}
