/*
 * Syncs one slot of a loot container. The constructor captures the container's world position,
 * entity id, slot index and that slot's stack. Process finds the container by entity id, or by
 * position when the id is invalid, and logs a warning if none is found. On the server it reports
 * the change and the container's emptiness; on a client it writes the stack into the slot.
 */
using System.IO;
using UnityEngine;

public class UpdateLootSlotPacket : NetPackage
{
	public UpdateLootSlotPacket()
	{
	}

	public UpdateLootSlotPacket(int _slot, LootContainer2 _te)
	{
		this.blockPos = _te.ToWorldPos();
		this.entityId = _te.entityId;
		this.slot = _slot;
		this.itemStack = _te.GetItems()[this.slot];
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.UpdateLootContainerSlot;
	}

	public override void Read(BinaryReader _reader)
	{
		this.blockPos = new Vector3i(_reader.ReadInt32(), _reader.ReadInt32(), _reader.ReadInt32());
		this.entityId = _reader.ReadInt32();
		this.slot = (int)_reader.ReadByte();
		this.itemStack = default(ItemStack);
		this.itemStack.Read(_reader);
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(this.blockPos.x);
		_writer.Write(this.blockPos.y);
		_writer.Write(this.blockPos.z);
		_writer.Write(this.entityId);
		// The slot goes as one byte, so only indices 0 to 255 round-trip.
		_writer.Write((byte)this.slot);
		this.itemStack.Write(_writer);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		bool empty = true;
		LootContainer2 container = null;
		// A valid entity id takes precedence, and the position is only used when the id equals
		// Entity.InvalidId.
		if (this.entityId != Entity.InvalidId)
		{
			container = (LootContainer2)_world.GetTileEntity(this.entityId);
			if (container == null)
			{
				Debug.LogWarning("No TE for entityId=" + this.entityId);
			}
		}
		else
		{
			container = (LootContainer2)_world.GetTileEntity(this.blockPos);
			if (container == null)
			{
				Debug.LogWarning("No TE for pos=" + this.blockPos);
			}
		}
		if (container != null)
		{
			// Emptiness is read before this packet's stack is applied anywhere, so it describes
			// the container as it stands.
			empty = container.IsEmpty();
			if (Network.isServer)
			{
				_netConnectionCallback.LootContainerSlotChangedServer(container, this.slot, this.itemStack, empty);
			}
			else
			{
				container.UpdateSlot(this.slot, this.itemStack);
			}
		}
	}

	public override int GetSizeInBytes()
	{
		return 20;
	}

	public int entityId;
	public Vector3i blockPos;
	public int slot;
	public ItemStack itemStack;
}
