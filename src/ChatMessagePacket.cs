/*
 * Carries one game message over the network. Write puts the base package data first, then the kind
 * as a byte, the text, the sender id and the sender name. Read takes the four fields back in that
 * order, and Process hands them to the connection's ChatMessage callback.
 */
using System.IO;

/// <summary>
/// A message for the players: its kind, text and sender (entity id -1 is the server).
/// </summary>
public class ChatMessagePacket : NetPackage
{
	public EnumGameMessages type;
	public string message;
	public int senderEntityId;
	public string senderName;

	public ChatMessagePacket()
	{
	}

	public ChatMessagePacket(EnumGameMessages _type, string _message, int _senderEntityId, string _senderName)
	{
		type = _type;
		message = _message;
		senderEntityId = _senderEntityId;
		senderName = _senderName;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.ChatMessage;
	}

	public override void Read(BinaryReader _reader)
	{
		type = (EnumGameMessages)_reader.ReadByte();
		message = _reader.ReadString();
		senderEntityId = _reader.ReadInt32();
		senderName = _reader.ReadString();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write((byte)type);
		_writer.Write(message);
		_writer.Write(senderEntityId);
		_writer.Write(senderName);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		// Processing only passes the fields to the callback; the world argument is not used.
		_netConnectionCallback.ChatMessage(type, message, senderEntityId, senderName);
	}

	public override int GetSizeInBytes()
	{
		return 12 + message.Length + senderName.Length;
	}
}
