/*
 * Lets game code read and change the bag's slots through the bag window's inventory grid. Every
 * public method first calls checkInit and then delegates to the grid. checkInit looks the grid up
 * only while none is cached and the bag window exists, and then keeps it.
 */
using UnityEngine;

public class Bag
{
	private void checkInit()
	{
		if (this.invGridComp == null && NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.Bag) != null)
		{
			Transform transform = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.Bag).Find("InvGridBag");
			if (transform != null)
			{
				this.invGridComp = transform.GetComponent<NGuiInvGrid>();
			}
		}
	}

	public bool CanStackItem(ItemStack _itemStack)
	{
		this.checkInit();
		foreach (ItemStack itemStack in this.invGridComp.GetItemStack())
		{
			if (itemStack.CanStackWith(_itemStack))
			{
				return true;
			}
		}
		return false;
	}

	public bool CanTakeItem(ItemStack _itemStack)
	{
		this.checkInit();
		foreach (ItemStack _itemStack2 in this.invGridComp.GetItemStack())
		{
			// Unlike CanStackItem, an empty slot also counts as room, so this is true when any
			// slot can stack the item or is free.
			if (_itemStack2.CanStackWith(_itemStack) || _itemStack2.IsEmpty())
			{
				return true;
			}
		}
		return false;
	}

	public ItemStack[] GetSlots()
	{
		this.checkInit();
		return this.invGridComp.GetItemStack();
	}

	public void SetSlots(ItemStack[] _slots)
	{
		this.checkInit();
		this.invGridComp.SetContent(_slots);
	}

	public bool AddItem(ItemStack _itemStack)
	{
		this.checkInit();
		return this.invGridComp.AddItemStack(_itemStack);
	}

	private NGuiInvGrid invGridComp;
}
