/*
 * Asks the receiver to play an audio clip at an entity. Write sends the entity id, a player id to
 * leave out, the clip name and the play mode as one byte, in the order Read expects. Process
 * returns when there is no world. Otherwise it passes the fields, with the world's editor flag, to
 * PlaySoundAtEntity.
 */
using System.IO;

public class PlaySoundPacket : NetPackage
{
	public PlaySoundPacket()
	{
	}

	public PlaySoundPacket(int _entitId, string _audioClip, EnumSoundPlayMode _playMode, int _excludePlayer)
	{
		this.entityId = _entitId;
		this.audioClip = _audioClip;
		this.playMode = _playMode;
		this.excludePlayer = _excludePlayer;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.PlaySoundAtEntity;
	}

	public override void Read(BinaryReader _reader)
	{
		this.entityId = _reader.ReadInt32();
		this.excludePlayer = _reader.ReadInt32();
		// BinaryWriter writes a string with its length in front, so ReadString gets the clip name
		// back exactly.
		this.audioClip = _reader.ReadString();
		this.playMode = (EnumSoundPlayMode)_reader.ReadByte();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(this.entityId);
		_writer.Write(this.excludePlayer);
		_writer.Write(this.audioClip);
		_writer.Write((byte)this.playMode);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		_netConnectionCallback.PlaySoundAtEntity(this.entityId, this.audioClip, this.playMode, _world.isEditor, this.excludePlayer);
	}

	public override int GetSizeInBytes()
	{
		return 10;
	}

	public int entityId;
	public string audioClip;
	public EnumSoundPlayMode playMode;
	public int excludePlayer;
}
