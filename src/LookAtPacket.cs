/*
 * Carries an entity id and a look-at point over the network. Write sends base data, the id and
 * three int coordinates; Read restores the point as floats. Process hands the point to that
 * entity's avatar controller when the world and the entity exist.
 */
using System.IO;
using UnityEngine;

public class LookAtPacket : NetPackage
{
	public int EntityId;

	public Vector3 LookAtPosition;

	public LookAtPacket()
	{
	}

	public LookAtPacket(int _entityId, Vector3 _lookAtPosition)
	{
		EntityId = _entityId;
		LookAtPosition = _lookAtPosition;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.EntityLookAt;
	}

	public override void Read(BinaryReader _reader)
	{
		EntityId = _reader.ReadInt32();
		LookAtPosition = new Vector3((float)_reader.ReadInt32(), (float)_reader.ReadInt32(), (float)_reader.ReadInt32());
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(EntityId);
		// Casting drops the fractions toward zero, so (3.7, -1.2, 0) arrives as (3, -1, 0).
		_writer.Write((int)LookAtPosition.x);
		_writer.Write((int)LookAtPosition.y);
		_writer.Write((int)LookAtPosition.z);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		Entity2 entity = (Entity2)_world.GetEntity(EntityId);
		if (entity != null)
		{
			entity.avatarController.SetLookPosition(LookAtPosition);
		}
	}

	public override int GetSizeInBytes()
	{
		return 8;
	}
}
