/*
 * Sends an entity's position, yaw, pitch and ground flag. The sender copies them from an Entity.
 * The receiver reads them back in the same order and applies them to the entity with the same id.
 * If the world has no such entity, the packet is logged and dropped.
 */
using System.IO;
using UnityEngine;

public class EntityPositionPacket : NetPackage
{
	private int entityId;

	private Vector3 position;

	private float rotationYaw;

	private float rotationPitch;

	private bool onGround;

	public EntityPositionPacket()
	{
	}

	public EntityPositionPacket(Entity _entity)
	{
		entityId = _entity.entityId;
		position = _entity.position;
		rotationYaw = _entity.rotationYaw;
		rotationPitch = _entity.rotationPitch;
		onGround = _entity.onGround;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.EntityPosAndRotation;
	}

	public override void Read(BinaryReader _reader)
	{
		entityId = _reader.ReadInt32();
		position = new Vector3(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());
		rotationYaw = _reader.ReadSingle();
		rotationPitch = _reader.ReadSingle();
		onGround = _reader.ReadBoolean();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(entityId);
		_writer.Write(position.x);
		_writer.Write(position.y);
		_writer.Write(position.z);
		_writer.Write(rotationYaw);
		_writer.Write(rotationPitch);
		_writer.Write(onGround);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		Entity entity = _world.GetEntity(entityId);
		if (entity != null)
		{
			// The server position is the position multiplied by 32, so x = 1.5 becomes 48.
			entity.serverPos = new Vector3i(position * 32f);
			entity.SetLerpTarget(position, rotationPitch, rotationYaw, 3);
			entity.onGround = onGround;
			return;
		}
		Debug.Log("Discarding " + GetType().Name + " for entity Id=" + entityId);
	}

	public override int GetSizeInBytes()
	{
		// 25 = 4 for the id, plus 5 floats of 4 bytes, plus 1 for the bool.
		return 25;
	}
}
