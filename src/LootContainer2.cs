/*
 * Holds a loot chest's slots, sized x by y, together with its loot list index and the time it was
 * touched, and saves and loads all of it. Slot writes made through UpdateSlot are passed on to one
 * optional listener.
 */
using System.IO;

/// <summary>
/// The chest of a loot block: its slots, the loot list that fills it on first open, and whether
/// (and when) it was opened. A listener (the open loot window) hears of slot changes.
/// </summary>
public class LootContainer2 : TileEntity
{
	public int lootListIndex;

	public bool bTouched;

	public ulong worldTimeTouched;

	public ItemStack[] items;

	private Vector2i containerSize;

	private IChestContentsListener listener;

	public LootContainer2(Chunk _chunk, Vector3i _localChunkPos, int _entityId, int _lootListIndex, Vector2i _containerSize) : base(_chunk, _localChunkPos, _entityId)
	{
		lootListIndex = _lootListIndex;
		containerSize = _containerSize;
		// A new array of this struct holds Empty in every slot.
		items = new ItemStack[_containerSize.x * _containerSize.y];
	}

	public ItemStack[] GetItems()
	{
		return items;
	}

	/// <summary>
	/// A chest with no slots counts as empty.
	/// </summary>
	public bool IsEmpty()
	{
		foreach (ItemStack stack in items)
		{
			if (!stack.IsEmpty())
			{
				return false;
			}
		}
		return true;
	}

	public void UpdateSlot(int _slot, ItemStack _itemStack)
	{
		items[_slot] = _itemStack;
		if (listener != null)
		{
			listener.OnTileEntityChestChanged(_slot, _itemStack);
		}
	}

	/// <summary>
	/// Only one listener is kept; a new one replaces the old, and null stops notifications.
	/// </summary>
	public void SetListener(IChestContentsListener _listener)
	{
		listener = _listener;
	}

	public override TileEntityType GetTileEntityType()
	{
		return TileEntityType.Loot;
	}

	public static TileEntity read(BinaryReader _br, Chunk _chunk, Vector3i _localChunkPos, int _entityId)
	{
		int lootListIndex = _br.ReadUInt16();
		LootContainer2 container = new LootContainer2(_chunk, _localChunkPos, _entityId, lootListIndex, new Vector2i(_br.ReadUInt16(), _br.ReadUInt16()));
		container.bTouched = _br.ReadBoolean();
		container.worldTimeTouched = _br.ReadUInt64();
		for (int i = 0; i < container.items.Length; i++)
		{
			// Read is called on the array element itself, so it fills the slot in place; calling
			// it on a copy would leave the slot Empty.
			container.items[i].Read(_br);
		}
		return container;
	}

	public override void write(BinaryWriter _bw)
	{
		base.write(_bw);
		// The index and both sizes are written as ushort, so each must lie in 0..65535 to read
		// back unchanged.
		_bw.Write((ushort)lootListIndex);
		_bw.Write((ushort)containerSize.x);
		_bw.Write((ushort)containerSize.y);
		_bw.Write(bTouched);
		_bw.Write(worldTimeTouched);
		foreach (ItemStack stack in items)
		{
			stack.Write(_bw);
		}
	}
}
