/*
 * Keeps an inventory grid and an Inventory in sync in both directions. Slot additions and removals
 * in the grid are written into the inventory. Inventory changes are copied back into the grid
 * through the change-listener callback.
 */
using System;
using UnityEngine;

public class NGuiInvGridInventory : NGuiInvGrid, IInventoryChangedListener
{
	protected Inventory attachedInventory;

	private bool suspendInventoryChangedNotify;

	public void SetInventory(Inventory _inventory)
	{
		this.attachedInventory = _inventory;
		this.attachedInventory.AddChangeListener(this);
	}

	public override void OnItemAdded(int _idx, ItemStack _itemStack)
	{
		base.OnItemAdded(_idx, _itemStack);

		if (this.attachedInventory != null)
		{
			this.attachedInventory.SetItem(_idx, _itemStack);
		}
	}

	public override void OnItemRemoved(int _idx)
	{
		base.OnItemRemoved(_idx);

		if (this.attachedInventory != null)
		{
			this.attachedInventory.SetItem(_idx, ItemValue.None, 0);
		}
	}

	public override void SetContent(ItemStack[] _items, bool _bResetPage)
	{
		if (this.attachedInventory != null)
		{
			// Requires _items to have at least as many entries as the grid. Only slots that differ
			// are written to the inventory.
			for (int i = 0; i < this.items.Length; i++)
			{
				if (!this.items[i].Equals(_items[i]))
				{
					// While this flag is set, the inventory's change callback is ignored. This
					// stops the write from reloading the grid in the middle of SetContent.
					this.suspendInventoryChangedNotify = true;
					this.attachedInventory.SetItem(i, _items[i]);
					this.suspendInventoryChangedNotify = false;
				}
			}
		}

		base.SetContent(_items, _bResetPage);
	}

	public void OnInventoryChanged(Inventory _inventory)
	{
		if (this.suspendInventoryChangedNotify)
		{
			return;
		}
		else
		{
			// The grid shows a clone of the inventory's stacks rather than the inventory's own
			// ones.
			base.SetContent(ItemStack.Clone(_inventory.CloneItemStack()), false);
		}
	}
}
