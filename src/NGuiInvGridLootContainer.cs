/*
 * Binds the grid to a LootContainer2: it loads the container's items and, as the container's
 * listener, mirrors changes pushed into its slots. Each OnItemAdded or OnItemRemoved call writes
 * the slot back to the container and sends it to the server through GameManager.
 */
using System.Collections;
using UnityEngine;

public class NGuiInvGridLootContainer : NGuiInvGrid, IChestContentsListener
{
	private LootContainer2 lootBlockData;
	private GameManager gameManager;

	protected override void Awake()
	{
		base.Awake();

		gameManager = (GameManager)FindObjectOfType(typeof(GameManager));
	}

	public void SetTileEntityLootContainer(string _lootContainerName, LootContainer2 _te)
	{
		// A null container only detaches the current listener; the old reference and slots stay.
		if (_te == null)
		{
			if (lootBlockData != null)
				lootBlockData.SetListener(null);

			return;
		}

		lootBlockData = _te;
		lootBlockData.SetListener(this);

		createSlots();
		SetContent(lootBlockData.GetItems());

		Transform titleTransform = transform.parent.Find("Title/UILabel");
		if (titleTransform != null)
		{
			if (titleTransform.GetComponent<UILabel>() != null)
				titleTransform.GetComponent<UILabel>().text = _lootContainerName;
		}
	}

	public void TakeAll()
	{
		bool closeInventory = true;

		// Items move one by one to the quick-take target; the first that cannot move stops the
		// loop and keeps the windows open.
		for (int i = 0; i < grid.childCount; i++)
		{
			Transform t = grid.GetChild(i);
			if (t != null)
			{
				NGuiDragAndDropItem item = NGuiDragAndDropContainer.GetDragAndDropItem(t);
				if (item != null && !item.itemStack.IsEmpty())
				{
					if (!item.MoveItemToQuickTakeTarget())
					{
						closeInventory = false;
						break;
					}
				}
			}
		}

		if (closeInventory)
			StartCoroutine(closeInventoryLater());
	}

	/// <summary>
	/// Closes the bag and crafting windows a quarter second later.
	/// </summary>
	protected IEnumerator closeInventoryLater()
	{
		yield return new WaitForSeconds(0.25f);

		gameManager.windowManager.Close(EnumNGUIWindow.Bag.ToString());
		gameManager.windowManager.Close(CraftingWindow.WindowName);
	}

	public void OnTileEntityChestChanged(int _slot, ItemStack _itemData)
	{
		// Goes through SetItemInSlot rather than OnItemAdded, so container-driven changes are not
		// sent back to the server.
		SetItemInSlot(_slot, _itemData);
	}

	public override void OnItemAdded(int _idx, ItemStack _itemStack)
	{
		base.OnItemAdded(_idx, _itemStack);
		refreshLootBlockSlot(_idx);
	}

	public override void OnItemRemoved(int _idx)
	{
		base.OnItemRemoved(_idx);
		refreshLootBlockSlot(_idx);
	}

	// Informs the server that the loot block has changed.
	private void refreshLootBlockSlot(int _idx)
	{
		// Emptiness is read before UpdateSlot so the server gets the container's state from before
		// this change.
		bool bWasEmpty = lootBlockData.IsEmpty();

		// update the block data
		lootBlockData.UpdateSlot(_idx, items[_idx]);

		// let the server know
		gameManager.LootContainerSlotChangedServer(lootBlockData, _idx, items[_idx], bWasEmpty);
	}
}
