/*
 * Shows a flat ItemStack array as pages of row × col slots, with the array as the data and the
 * slot children as its view. SetContent and SetPage redraw the current page; SetItemInSlot stores
 * one entry and redraws it only if it is on that page. OnItemAdded and OnItemRemoved update the
 * array and notify listeners. The static helpers switch colliders so that while an item is dragged
 * only drop slots take clicks, and otherwise only items do.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NGuiInvGrid : MonoBehaviour
{
	public const int LayerNGUI = 12;

	public Transform prefabItem;
	public Transform prefabSlot;
	public Transform LabelPageCount;
	public Transform LabelItemFromTo;

	public Transform ButtonPageUp;
	public Transform ButtonPageDown;

	public Transform InvGridQuickDrop;

	public int row = 10;
	public int col = 13;

	public bool EnableSlotBackground = false;
	public bool IsDropable = true;
	public bool IsMuteable = true;
	public bool IsShowItemId = false;
	/// <summary>
	/// Static so the static SetItemInSlot can spawn items; each Awake overwrites it, so all grids
	/// use the latest grid's prefabItem.
	/// </summary>
	private static Transform shItemPrefab;

	public NGuiInvGrid UiGridQuickTake;

	protected HashSet<IInvGridChangedListener> listeners = new HashSet<IInvGridChangedListener>();

	protected Transform grid;
	private UIGrid uiGrid;
	private UILabel LabelPageCountUI;
	private UILabel LabelItemFromToUI;

	protected int curPageIdx;
	protected int numPages;
	protected ItemStack[] items;
	private bool isInitialized = false;

	/// <summary>
	/// createSlots needs grid and uiGrid set first, and isInitialized must be true before
	/// SetContent or the page would not be drawn.
	/// </summary>
	protected virtual void Awake()
	{
		shItemPrefab = prefabItem;

		grid = transform.Find("GridPanel/UIGrid").transform;
		uiGrid = grid.gameObject.GetComponent<UIGrid>();
		uiGrid.maxPerLine = col;

		if (InvGridQuickDrop != null && InvGridQuickDrop.GetComponent<NGuiInvGrid>() != null)
			UiGridQuickTake = InvGridQuickDrop.GetComponent<NGuiInvGrid>();

		if (LabelPageCount)
			LabelPageCountUI = LabelPageCount.GetComponent<UILabel>();
		if (LabelItemFromTo)
			LabelItemFromToUI = LabelItemFromTo.GetComponent<UILabel>();

		createSlots();

		isInitialized = true;
		SetContent(GetItemStack());
	}

	/// <summary>
	/// Disabling the grid mid-drag drops the dragged item in the world.
	/// </summary>
	protected void OnDisable()
	{
		bool bFun = NGuiDragAndDropItemRoot.item != null && NGuiDragAndDropItemRoot.item.IsDragging();
		if (bFun)
		{
			NGuiDragAndDropItemRoot.item.DropInWorld();
		}
	}

	/// <summary>
	/// Old slots are detached before Destroy because Destroy only takes effect at the end of the
	/// frame; new slots start with colliders off until a drag enables them.
	/// </summary>
	protected virtual void createSlots()
	{
		// clean up previously assigned slots
		for (int i = grid.childCount - 1; i >= 0; i--)
		{
			Transform t = grid.GetChild(i);
			t.parent = null;
			Destroy(t.gameObject);
		}
		// initialize new slots
		for (int i = 0; i < row * col; i++)
		{
			GameObject go = NGUITools.AddChild(grid.gameObject, prefabSlot.gameObject);
			go.transform.Find("Background").gameObject.SetActive(EnableSlotBackground);
			go.transform.name = "Slot";
			go.collider.enabled = false;
			NGuiDragAndDropContainer item = go.GetComponent<NGuiDragAndDropContainer>();
			item.grid = this;
			// In the editor indices run backwards: with row 10 and col 13 the first slot gets 129;
			// SetItemInSlot later resets Index for each slot it draws.
			if(Application.isEditor)
				item.Index = row * col - i - 1;
			else
				item.Index = i;
			UISprite sprite = go.transform.GetChild(0).GetComponent<UISprite>();
			sprite.depth = -1;
		}
		uiGrid.repositionNow = true;
	}

	/// <summary>
	/// Lazy Allocation 
	/// </summary>
	public ItemStack[] GetItemStack()
	{
		if (items == null)
		{
			items = new ItemStack[row * col];
		}
		return items;
	}

	public void ClearItemStack()
	{
		SetContent(new ItemStack[row * col]);
	}

	public virtual void SetContent(ItemStack[] _items)
	{
		SetContent(_items, false);
	}

	public virtual void SetContent(ItemStack[] _items, bool _bResetPage)
	{
		items = _items;
		// Pages round up: with 130 slots per page, 260 items give 2 pages and 261 give 3.
		numPages = (items.Length / (row * col)) + (items.Length % (row * col) != 0 ? 1 : 0);

		if (isInitialized)
		{
			if (_bResetPage)
				curPageIdx = 0;
			SetPage(curPageIdx);
		}
	}

	public int GetPage()
	{
		return curPageIdx;
	}

	public void SetPage(int _pageIdx)
	{
		curPageIdx = _pageIdx;
		// The upper clamp runs first, so with zero pages the index ends at 0 rather than -1.
		if (curPageIdx >= numPages)
			curPageIdx = numPages - 1;
		if (curPageIdx < 0)
			curPageIdx = 0;

		// update UI fields, buttons, etc.
		if (LabelPageCountUI)
		{
			LabelPageCountUI.text = string.Format("{0}/{1}", curPageIdx + 1, numPages);
		}
		if (ButtonPageUp && ButtonPageUp.GetComponent<UIButton>())
		{
			ButtonPageUp.GetComponent<UIButton>().isEnabled = curPageIdx > 0;
		}
		if (ButtonPageDown && ButtonPageDown.GetComponent<UIButton>())
		{
			ButtonPageDown.GetComponent<UIButton>().isEnabled = curPageIdx < (numPages - 1);
		}

		int i;
		int min = int.MaxValue;
		int max = int.MinValue;
		// Draws the page's slice of items while tracking the smallest and largest item type; slots
		// past the array end are drawn empty and, being out of range, not stored.
		for (i = curPageIdx * (row * col); i < items.Length && i < (curPageIdx + 1) * (row * col); i++)
		{
			SetItemInSlot(i, items[i]);
            min = Math.Min(min, items[i].itemValue.type);
            max = Math.Max(max, items[i].itemValue.type);
		}
		for (; i < (curPageIdx + 1) * (row * col); i++)
		{
			SetItemInSlot(i, ItemStack.Empty);
		}

		if (null != LabelItemFromToUI)
		{
		    // Types at or above Block.MaxBlocks are shown reduced by it in the from-to label.
		    if (min >= Block.MaxBlocks)
		    {
		        min -= Block.MaxBlocks;
		    }
            if (max >= Block.MaxBlocks)
            {
                max -= Block.MaxBlocks;
            }

            LabelItemFromToUI.text = string.Format("{0} - {1}", min, max);
		}
	}


	public static void EnableSlotColliders(bool _v)
	{
		EnableSlotColliders2(NGuiDragAndDropItemRoot.root.parent, _v, true);
	}

	/// <summary>
	/// Recurses through children: slot colliders follow _v only while no NGuiInvGrid on the path
	/// has IsDropable false, since dragable is ANDed downward; item colliders always take the
	/// opposite of _v.
	/// </summary>
	private static void EnableSlotColliders2(Transform _t, bool _v, bool dragable)
	{
		NGuiInvGrid invgrid = _t.GetComponent<NGuiInvGrid>();

		bool isDropable = (invgrid != null ? invgrid.IsDropable : true) && dragable;

		int childCount = _t.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform t = _t.GetChild(i);
			if (t.GetComponent<NGuiDragAndDropContainer>() != null)
			{
				t.collider.enabled = _v && isDropable;
			}
			if (t.GetComponent<NGuiDragAndDropItem>() != null)
			{
				t.collider.enabled = !_v;
			}
			if (t.childCount > 0)
			{
				EnableSlotColliders2(t, _v, isDropable);
			}
		}
	}

	/// <summary>
	/// Destroys only the first child not named Background or Highlight, then stops.
	/// </summary>
	private static void EmptyChild(Transform _t)
	{
		for (int i = 0; i < _t.childCount; i++)
		{
			if (!_t.GetChild(i).name.Equals("Background") && !_t.GetChild(i).name.Equals("Highlight"))
			{
				Transform t = _t.GetChild(i);
				t.parent = null;
				Destroy(t.gameObject);
				break;
			}
		}
	}

	public void SetItemInSlot(int _idx, ItemStack _itemStack)
	{
		if (_idx >= 0 && _idx < items.Length)
			items[_idx] = _itemStack;

		// If this index is not on the current page, do not show it - but store it - we may switch pages.
		if (_idx < curPageIdx * (row * col) || _idx >= (curPageIdx + 1) * (row * col))
			return;

		// the NGui grid has not been initialized!
		if (!isInitialized)
			return;

		// find its place on the page
		_idx = _idx % (row * col);

		// Page-local position: on page 1 with 130 slots per page, index 135 maps to child 5, and
		// Index is reset to 135.
		Transform child = grid.GetChild(_idx);

		NGuiDragAndDropContainer contanier = child.GetComponent<NGuiDragAndDropContainer>();
		contanier.Index = _idx + GetPage() * (col * row);
		SetItemInSlot(this, child.gameObject, _itemStack);
	}

	public static NGuiDragAndDropItem SetItemInSlot(NGuiInvGrid _invGrid, GameObject _goSlot, ItemStack _itemStack)
	{
		// While a drag is in progress the new item gets no collider and the slot takes clicks only
		// if the grid is droppable; when idle the reverse. Returns null for an empty stack.
		bool bHasItem = NGuiDragAndDropItemRoot.item != null && NGuiDragAndDropItemRoot.item.IsDragging();
		EmptyChild(_goSlot.transform);

		NGuiDragAndDropItem newItem = null;

		if (!_itemStack.IsEmpty())
		{
			GameObject go = NGUITools.AddChild(_goSlot, shItemPrefab.gameObject);
			go.transform.localPosition = new Vector3(0, 0, 0);
			newItem = go.GetComponent<NGuiDragAndDropItem>();
			newItem.SetItemStack(_itemStack);
			go.collider.enabled = !bHasItem;
		}
		_goSlot.collider.enabled = bHasItem && _invGrid.IsDropable;

		return newItem;
	}

	public virtual void OnItemRemoved(int _idx)
	{
		// The old stack is read before clearing so listeners receive it; grids with IsMuteable
		// false keep the array unchanged but still notify.
		ItemStack oldItemStack = items[_idx];

		if (IsMuteable)
		{
			items[_idx] = ItemStack.Empty;
		}

		foreach (var Listener in listeners)
			Listener.OnInvGridItemRemoved(this, _idx, oldItemStack);
	}

	public virtual void OnItemAdded(int _idx, ItemStack _itemStack)
	{
		if (IsMuteable)
		{
			// An index past the end grows the array to idx + 1, e.g. index 140 on 130 entries
			// gives 141, keeping existing entries.
			if (items.Length <= _idx)
			{
				ItemStack[] newItems = new ItemStack[_idx + 1];
				Array.Copy(items, newItems, items.Length);
				items = newItems;
			}

			items[_idx] = _itemStack;
		}

		foreach (var Listener in listeners)
			Listener.OnInvGridItemAdded(this, _idx, _itemStack);
	}

	public virtual bool AddItemStack(ItemStack _itemStack)
	{
		int idx;
		// AddItemStackNoUpdate returns -1 when nothing could take the stack; otherwise listeners
		// are told and the slot redrawn.
		if ((idx = AddItemStackNoUpdate(_itemStack)) >= 0)
		{
			OnItemAdded(idx, items[idx]);
			SetItemInSlot(idx, items[idx]);
			return true;
		}
		return false;
	}

	public void UpdateContent()
	{
		SetContent(items);
	}

	public int AddItemStackNoUpdate(Vector2i _gridPos, ItemStack _itemStack)
	{
		// Positions map through a CraftingGrid built with col and row; an occupied target gets the
		// count added without a CanStackWith check.
		CraftingGrid ItemsGrid = new CraftingGrid(items, col, row);
		if (!ItemsGrid.IsOnGrid(_gridPos.x, _gridPos.y))
			return -1;

		// Add at position
		int idx = ItemsGrid.GridPosToIdx(_gridPos.x, _gridPos.y);
		if (items[idx].IsEmpty())
			items[idx] = _itemStack;
		else
			items[idx].count += _itemStack.count;

		return idx;
	}

	/// <summary>
	/// Only changes the array, with no listeners or redraw; returns -1 when neither a stack nor an
	/// empty slot is found.
	/// </summary>
	public virtual int AddItemStackNoUpdate(ItemStack _itemStack)
	{
		if (items == null)
			GetItemStack();

		// find stack
		int idx = -1;
		// The whole count goes to the first stack that can take all of it. Only then is the first
		// empty slot used.
		for (int i = 0; idx == -1 && i < items.Length; i++)
		{
			if (items[i].CanStackWith(_itemStack))
			{
				items[i].count += _itemStack.count;
				idx = i;
			}
		}
		// find empty slot
		for (int i = 0; idx == -1 && i < items.Length; i++)
		{
			if (items[i].IsEmpty())
			{
				items[i] = _itemStack;
				idx = i;
			}
		}
		return idx;
	}

	public void AddChangeListener(IInvGridChangedListener _listener)
	{
		listeners.Add(_listener);
	}
}
