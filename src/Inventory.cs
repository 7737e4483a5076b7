/// <summary>
/// The slots an entity carries at hand (the quick-access bar of a player).
/// </summary>
public class Inventory
{
	public const int SlotCount = 8;

	protected ItemStack[] slots = new ItemStack[SlotCount];

	/// <summary>
	/// The slot held in the hand.
	/// </summary>
	public int holdingItemIdx;

	/// <summary>
	/// The entity that carries the inventory.
	/// </summary>
	public Entity2 entity;

	private ItemInventoryData[] slotData = new ItemInventoryData[SlotCount];

	public ItemValue holdingItemItemValue
	{
		get
		{
			return slots[holdingItemIdx].itemValue;
		}
	}

	public ItemClass holdingItem
	{
		get
		{
			return ItemClass.list[holdingItemItemValue.type];
		}
	}

	/// <summary>
	/// The held item's data, made anew when the slot's item changed.
	/// </summary>
	public ItemInventoryData holdingItemData
	{
		get
		{
			ItemInventoryData data = slotData[holdingItemIdx];
			if (data == null || data.item != holdingItem)
			{
				data = slotData[holdingItemIdx] = new ItemInventoryData(holdingItem, slots[holdingItemIdx]);
			}
			data.itemStack = slots[holdingItemIdx];
			data.holdingEntity = entity;
			return data;
		}
	}

	public ItemStack itemArmor;

	public ItemStack itemOnBack;

	public ItemStack holdingItemStack
	{
		get
		{
			return slots[holdingItemIdx];
		}
	}

	public int holdingCount
	{
		get
		{
			return slots[holdingItemIdx].count;
		}
	}

	/// <summary>
	/// Takes _count from the slot; an emptied slot holds nothing.
	/// </summary>
	public void DecItem(int _idx, int _count)
	{
		slots[_idx].count -= _count;
		if (slots[_idx].count <= 0)
			slots[_idx] = ItemStack.Empty;
	}

	public void DecHoldingItem(int _count)
	{
		DecItem(holdingItemIdx, _count);
	}

	/// <summary>
	/// The whole stack fits onto a stack or into an empty slot.
	/// </summary>
	public bool CanTakeItem(ItemStack _itemStack)
	{
		foreach (ItemStack s in slots)
		{
			if (s.IsEmpty() || s.CanStackWith(_itemStack))
				return true;
		}
		return false;
	}

	public bool IsHoldingGun()
	{
		return holdingItem.IsGun();
	}

	public ItemClass GetHoldingGun()
	{
		return IsHoldingGun() ? holdingItem : null;
	}

	public void SetSlot(int _idx, ItemStack _itemStack)
	{
		slots[_idx] = _itemStack;
		notifyListeners();
	}

	public void SetItem(int _idx, ItemValue _itemValue, int _count)
	{
		SetSlot(_idx, new ItemStack(_itemValue, _count));
	}

	public ItemStack[] CloneItemStack()
	{
		return ItemStack.Clone(slots);
	}

	private System.Collections.Generic.List<IInventoryChangedListener> listeners = new System.Collections.Generic.List<IInventoryChangedListener>();

	/// <summary>
	/// The listener hears of every change from now on, starting with the slots as they are.
	/// </summary>
	public void AddChangeListener(IInventoryChangedListener _listener)
	{
		if (!listeners.Contains(_listener))
			listeners.Add(_listener);
		_listener.OnInventoryChanged(this);
	}

	private void notifyListeners()
	{
		foreach (IInventoryChangedListener l in listeners.ToArray())
			l.OnInventoryChanged(this);
	}

	public void SetItem(int _idx, ItemStack _itemStack)
	{
		SetSlot(_idx, _itemStack);
	}

	public ItemStack GetOnInventoryPosition(int _idx)
	{
		return slots[_idx];
	}

	/// <summary>
	/// Picks the slot in the hand; an index past either end wraps around.
	/// </summary>
	public void SetHoldingItemIdx(int _idx)
	{
		holdingItemIdx = ((_idx % SlotCount) + SlotCount) % SlotCount;
	}

	/// <summary>
	/// Onto the first stack that takes the whole count, else into the first empty slot; false when
	/// neither is there.
	/// </summary>
	public bool AddItem(ItemStack _itemStack)
	{
		for (int i = 0; i < slots.Length; i++)
		{
			if (slots[i].CanStackWith(_itemStack))
			{
				slots[i].count += _itemStack.count;
				notifyListeners();
				return true;
			}
		}
		for (int i = 0; i < slots.Length; i++)
		{
			if (slots[i].IsEmpty())
			{
				slots[i] = _itemStack;
				notifyListeners();
				return true;
			}
		}
		return false;
	}
}
