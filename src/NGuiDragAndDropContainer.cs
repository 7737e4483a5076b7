/*
 * Acts as one inventory slot: a click drops the stack carried in NGuiDragAndDropItemRoot.item
 * here, merging or swapping, reports the change to the owning grid by Index and plays the item's
 * sound. Hover shows the Highlight child and EnableBackground toggles Background.
 */
using System;
using UnityEngine;

public class NGuiDragAndDropContainer : MonoBehaviour
{
	public NGuiInvGrid grid;
	public int Index;
	private Transform Background;
	private Transform Highlight;

	protected void Awake()
	{
		Background = transform.Find("Background");
		if (Background)
			Background.gameObject.SetActive(false);
		Highlight = transform.Find("Highlight");
		if (Highlight)
			Highlight.gameObject.SetActive(false);
	}

	protected void OnClick()
	{
		if (NGuiDragAndDropItemRoot.item == null)
			return; // nothing to add

		if (!grid.IsDropable)
			return;

		// entire or half of item in "cursor"
		int count = 0;
		// NGUI uses touch -1 for the left mouse button and -2 for the right: left moves the whole
		// stack, right moves one, or half with left shift, never below one; other touches leave
		// count 0.
		if (UICamera.currentTouchID == -1)
			count = (int)NGuiDragAndDropItemRoot.item.GetItemStack().count;
		else if (UICamera.currentTouchID == -2)
			count = (int)Mathf.Max(1, Input.GetKey(KeyCode.LeftShift) ? NGuiDragAndDropItemRoot.item.GetItemStack().count / 2 : 1);

		ItemStack leftOverItems = ItemStack.Empty;
		bool added = false;

		// An existing item that accepts the add reports its merged stack; an empty slot gets a new
		// item of count and slot colliders are reset.
		NGuiDragAndDropItem curItem = GetDragAndDropItem(transform);
		if (curItem != null)
		{
			if (curItem.AddToItemStack(NGuiDragAndDropItemRoot.item.GetItemStack().itemValue, count))
			{
				added = true;
				leftOverItems = curItem.GetItemStack();
			}
		}
		else
		{
			leftOverItems = new ItemStack(NGuiDragAndDropItemRoot.item.GetItemStack().itemValue, count);
			curItem = NGuiInvGrid.SetItemInSlot(grid, gameObject, leftOverItems);
			NGuiInvGrid.EnableSlotColliders(true);
			added = true;
		}

		// When the merge fails, the grid is told the slot was emptied and refilled with the
		// carried stack, and the slot's old stack becomes the carried one.
		if (added)
		{
			// decrement the item
			NGuiDragAndDropItemRoot.item.DecItemStack(count);
			grid.OnItemAdded(Index, leftOverItems);
		}
		else
		{
			// Swap items
			ItemStack swap = curItem.itemStack;

			// swap around
			grid.OnItemRemoved(Index);
			grid.OnItemAdded(Index, NGuiDragAndDropItemRoot.item.itemStack);
			curItem.SetItemStack(NGuiDragAndDropItemRoot.item.itemStack);
			NGuiDragAndDropItemRoot.item.SetItemStack(swap);
		}

		// play sound
		UIButtonSound buttonSound = null;
		if (curItem != null)
		{
			if ((buttonSound = curItem.GetComponent<UIButtonSound>()) != null)
			{
				NGUITools.PlaySound(buttonSound.audioClip, buttonSound.volume, buttonSound.pitch);
			}
		}
	}

	/// <summary>
	/// Returns the first child carrying NGuiDragAndDropItem, or null for an empty slot.
	/// </summary>
	public static NGuiDragAndDropItem GetDragAndDropItem(Transform _slot)
	{
		for (int i = 0; i < _slot.childCount; i++)
		{
			Transform t = _slot.GetChild(i);
			if (t.GetComponent<NGuiDragAndDropItem>() != null)
				return t.GetComponent<NGuiDragAndDropItem>();
		}
		return null;
	}

	protected void OnHover(bool isOver)
	{
		if (Highlight)
			Highlight.gameObject.SetActive(isOver);
	}

	public void EnableBackground(bool _bEnable)
	{
		if (Background)
			Background.gameObject.SetActive(_bEnable);
	}
}
