/*
 * Sends a score increase for one entity over the network. Write puts the entity id and three
 * counts after the base header, and Read takes them back in the same order. Process finds the
 * entity in the world and adds the counts to its score. It does nothing when there is no world or
 * no such entity.
 */
using System.IO;

public class AddScorePacket : NetPackage
{
	public AddScorePacket()
	{
	}

	public AddScorePacket(int _entityId, int _zombieKills, int _playerKills, int _otherTeamNumber)
	{
		this.entityId = _entityId;
		this.zombieKills = _zombieKills;
		this.playerKills = _playerKills;
		this.otherTeamNumber = _otherTeamNumber;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.AddScore;
	}

	public override void Read(BinaryReader _reader)
	{
		this.entityId = _reader.ReadInt32();
		this.zombieKills = (int)_reader.ReadInt16();
		this.playerKills = (int)_reader.ReadInt16();
		this.otherTeamNumber = (int)_reader.ReadInt16();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(this.entityId);
		// The counts are narrowed to 16 bits here and read back as Int16, so only values in the
		// short range round-trip.
		_writer.Write((short)this.zombieKills);
		_writer.Write((short)this.playerKills);
		_writer.Write((short)this.otherTeamNumber);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		Entity2 entity = (Entity2)_world.GetEntity(this.entityId);
		if (entity != null)
		{
			entity.AddScore(0, this.zombieKills, this.playerKills, this.otherTeamNumber);
		}
	}

	public override int GetSizeInBytes()
	{
		return 20;
	}

	public int entityId;
	public int zombieKills;
	public int playerKills;
	public int otherTeamNumber;
}
