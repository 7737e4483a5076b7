using System.IO;

/// <summary>
/// The server's answer to a client that entered the game: the entity id of its player.
/// </summary>
public class PlayerIdPacket : NetPackage
{
	public int entityId;

	public PlayerIdPacket()
	{
	}

	public PlayerIdPacket(int _entityId)
	{
		entityId = _entityId;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.PlayerId;
	}

	public override void Read(BinaryReader _reader)
	{
		entityId = _reader.ReadInt32();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(entityId);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		_netConnectionCallback.PlayerId(entityId);
	}

	public override int GetSizeInBytes()
	{
		return 8;
	}
}
