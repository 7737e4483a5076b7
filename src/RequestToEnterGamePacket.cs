using System.IO;

/// <summary>
/// A client's first package: its client id and its player's name, with which it asks to enter the
/// game.
/// </summary>
public class RequestToEnterGamePacket : NetPackage
{
	public int clientId;
	public string playerName;

	public RequestToEnterGamePacket()
	{
	}

	public RequestToEnterGamePacket(int _clientId, string _playerName)
	{
		clientId = _clientId;
		playerName = _playerName;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.RequestToEnterGame;
	}

	public override void Read(BinaryReader _reader)
	{
		clientId = _reader.ReadInt32();
		playerName = _reader.ReadString();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(clientId);
		_writer.Write(playerName);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		_netConnectionCallback.RequestToEnterGame(clientId, playerName);
	}

	public override int GetSizeInBytes()
	{
		return 8 + playerName.Length;
	}
}
