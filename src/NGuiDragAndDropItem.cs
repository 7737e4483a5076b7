/*
 * Shows one inventory item stack as an NGUI widget and lets the player pick it up, split it,
 * shift-click it into a quick-take grid, or drop it into the world. Awake finds labels and sprites
 * among the children by name, and UpdateStack repaints them from the ItemStack and ItemClass.list
 * whenever the stack changes. A press starts a drag: the item is reparented under
 * NGuiDragAndDropItemRoot.root and stored in the static NGuiDragAndDropItemRoot.item, its source
 * grid is told the slot emptied, and any split remainder is put back into that slot.
 * CleanUpDraging resets that shared static state, the slot colliders and the grid layout when a
 * drag ends.
 */
using UnityEngine;

public class NGuiDragAndDropItem : MonoBehaviour
{
    public ItemStack itemStack;
    public Transform myLastParent;
    public UILabel uilabelName;
    public UILabel uilabelCount;
    public UILabel uilabelId;
    public UISprite uiicon;
    public UISprite uihealth;
    public UISprite uihealthbackground;
    /// <summary>
    /// True from a press that starts a drag until CleanUpDraging; while set, the source container
    /// is found through myLastParent rather than the current parent.
    /// </summary>
    bool draging = false;

	protected void Awake()
	{
        // The widget's own UILabel is the default name label; a child named Name that has a
        // UILabel replaces it.
        uilabelName = GetComponent<UILabel>();

        // Children are matched by exact name and component type; a child that matches nothing
        // leaves the field as it was, and a later duplicate name overwrites an earlier match.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name.Equals("Name") && child.gameObject.GetComponent<UILabel>() != null)
                uilabelName = child.gameObject.GetComponent<UILabel>();

            if (child.name.Equals("Id") && child.gameObject.GetComponent<UILabel>() != null)
                uilabelId = child.gameObject.GetComponent<UILabel>();

            if (child.name.Equals("Count") && child.gameObject.GetComponent<UILabel>() != null)
                uilabelCount = child.gameObject.GetComponent<UILabel>();

            if (child.name.Equals("Icon") && child.gameObject.GetComponent<UISprite>() != null)
                uiicon = child.gameObject.GetComponent<UISprite>();

            if (child.name.Equals("Health") && child.gameObject.GetComponent<UISprite>() != null)
                uihealth = child.gameObject.GetComponent<UISprite>();

            if (child.name.Equals("HealthBackground") && child.gameObject.GetComponent<UISprite>() != null)
                uihealthbackground = child.gameObject.GetComponent<UISprite>();

        }
	}

    public ItemStack GetItemStack()
    {
        return itemStack;
    }

    /// <summary>
    /// The widget is destroyed only when the count drops to zero or below while it is the item
    /// being dragged; otherwise the new count is just shown.
    /// </summary>
    public void DecItemStack(int _count)
    {
        itemStack.count -= _count;
        UpdateStack();
        if (itemStack.count <= 0 && NGuiDragAndDropItemRoot.item == this)
        {
            CleanUpDraging();
            Destroy(transform.gameObject);
        }    
    }

    public void SetItemStack(ItemStack _itemStack)
    {
        itemStack = _itemStack;
        UpdateStack();
    }

    /// <summary>
    /// Each widget part is optional and checked before use. Depths order the parts: id 6, name 5,
    /// count 4, icon 3, health 2.
    /// </summary>
    void UpdateStack()
    {
        ItemClass itemClass = ItemClass.list[itemStack.itemValue.type];
        string itemName = itemClass.GetItemName(itemStack.itemValue);

		if (uilabelName)
		{
            uilabelName.text = itemName;
            uilabelName.depth = 5;
		}

        if (uilabelId)
        {
            // Example: type 5 with blockinst 2 shows "5, 2", and blockinst 0 shows just "5"; a
            // type at or above Block.MaxBlocks has that value subtracted first.
            string blockSideText = itemStack.itemValue.blockinst == 0 ? string.Empty : ", " + itemStack.itemValue.blockinst; 
            int realItemId = itemStack.itemValue.type >= Block.MaxBlocks ? itemStack.itemValue.type - Block.MaxBlocks : itemStack.itemValue.type;
            uilabelId.text = string.Format("{0}{1}", realItemId, blockSideText);
            uilabelId.depth = 6;
        }

        if (uilabelCount)
        {
            uilabelCount.gameObject.SetActive(itemClass.CanStack());
            uilabelCount.text = string.Empty + itemStack.count;
            uilabelCount.depth = 4;
        }

        if (uiicon)
        {
            uiicon.spriteName = itemName;
            uiicon.depth = 3;
        }

        if (uihealth)
        {
            uihealth.gameObject.SetActive(itemClass.MaxUseTimes > 0);
            uihealthbackground.gameObject.SetActive(itemClass.MaxUseTimes > 0);
            uihealth.depth = 2;

            if (itemClass.MaxUseTimes > 0)
            {
                // Share of uses left: MaxUseTimes 200 and usetimes 150 give (200 - 150) * 100 /
                // 200 = 25, which is not above 40 but above 15, so the bar is yellow.
                float usepercent = (itemClass.MaxUseTimes - itemStack.itemValue.usetimes) * 100f / itemClass.MaxUseTimes;
                uihealth.transform.localScale = new Vector3(GameUtils.Scale(1f, usepercent), uihealth.transform.localScale.y, uihealth.transform.localScale.z);
                uihealth.color = usepercent > 40f ? Color.green : (usepercent > 15f ? Color.yellow : Color.red);
            }
        }
    }

    /// <summary>
    /// Asks the nearest parent UIGrid to lay out its children again.
    /// </summary>
    void DoRepositionNow()
    {
        UIGrid uigrid = NGUITools.FindInParents<UIGrid>(gameObject);
        if (uigrid != null)
            uigrid.repositionNow = true;
    }

    /// <summary>
    /// Merges only when the item values are equal and the stack accepts the extra count; on success
    /// the stack is repainted through SetItemStack.
    /// </summary>
    public bool AddToItemStack(ItemValue _itemValue, int _count)
    {
        if (itemStack.itemValue.Equals(_itemValue) && itemStack.CanStackWith(_count))
        {
            itemStack.count += _count;
            SetItemStack(itemStack);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Spawns the whole stack at the local player's position, plays the drop sound and removes this
    /// widget; nothing happens if no GameManager is found.
    /// </summary>
    public void DropInWorld()
    {
        GameManager manager = (GameManager)FindObjectOfType(typeof(GameManager));
        if (manager)
        {
            Vector3 vector = new Vector3(0.5f, 0f, 0.5f);
            manager.DropEntityItemServer((int)itemStack.itemValue.rawData, itemStack.count, manager.world.localPlayer.GetPosition(), Vector3.zero, vector, GameConstants.LoadTimeout, manager.world.localPlayerId, -1);
            manager.PlaySoundAtEntity(manager.world.localPlayer.entityId, "itemdropped", false);
            Destroy(transform.gameObject);
            CleanUpDraging();
        }
    }

    /// <summary>
    /// Clears the static dragged item, turns slot colliders off, relays out the grid and lets child
    /// components check their parent again.
    /// </summary>
    void CleanUpDraging()
    {
        NGuiDragAndDropItemRoot.item = null;
        NGuiInvGrid.EnableSlotColliders(false);
        DoRepositionNow();
        BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
        draging = false;
    }

    /// <summary>
    /// While dragging, the item sits under the drag root, so the source is the remembered parent;
    /// otherwise it is the current parent's container, or null.
    /// </summary>
    private NGuiDragAndDropContainer GetDragAndDropContainer()
    {
        if (draging)
        {
            if (myLastParent == null)
            {
                return null;
            }
            else
            {
                return myLastParent.GetComponent<NGuiDragAndDropContainer>();
            }
        }
        else
        {
            return transform.parent != null ? transform.parent.GetComponent<NGuiDragAndDropContainer>() : null;
        }
    }

    /// <summary>
    /// The slot is reported empty and this widget destroyed only if the quick-take grid accepts the
    /// stack; returns false when there is no container, no quick-take grid, or the grid refuses.
    /// </summary>
    public bool MoveItemToQuickTakeTarget()
    {
        if (GetDragAndDropContainer() != null && GetDragAndDropContainer().grid.UiGridQuickTake != null)
        {
            if (!GetDragAndDropContainer().grid.UiGridQuickTake.AddItemStack(itemStack))
            {
                return false;
            }

            GetDragAndDropContainer().grid.OnItemRemoved(GetDragAndDropContainer().Index);
            Destroy(transform.gameObject);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the press-down edge acts, and a press while already dragging is ignored.
    /// </summary>
    protected void OnPress(bool isPressed)
    {
        if (!isPressed)
        {
            return;
        }

        if (draging)
        {
            return;
        }
        
        // In NGUI, touch id -1 is the left mouse button; with left Shift held, the stack is moved
        // at once instead of dragged.
        if (UICamera.currentTouchID == -1 && Input.GetKey(KeyCode.LeftShift))
        {
            MoveItemToQuickTakeTarget();
            PlayClickSound();
            return;
        }

        var sourceContainer = GetDragAndDropContainer();
        bool isDroppable = sourceContainer != null ? sourceContainer.grid.IsDropable : true;

        int targetStackSize = 0;
        int stayOnSourceStackSize = 0;

        // A left click, a source grid that is not droppable, or a missing source container takes
        // the whole stack. A right click splits it. Any other touch id leaves both sizes at zero,
        // so the dragged stack's count becomes zero.
        if (UICamera.currentTouchID == -1 || isDroppable == false || sourceContainer == null)
        {
            targetStackSize = itemStack.count;
            stayOnSourceStackSize = 0;
        }
        else if (UICamera.currentTouchID == -2)
        {
            // Right-click split: 7 items send 7 / 2 = 3 with the pointer and leave 4; a single
            // item goes with the pointer through Max and leaves 0.
            targetStackSize = (int)System.Math.Max(1, itemStack.count/2);
            stayOnSourceStackSize = itemStack.count - targetStackSize;
        }

        // myLastParent keeps the source slot for GetDragAndDropContainer once the item is moved
        // under the drag root, whose Update then keeps it at the pointer.
        draging = true;
        NGuiDragAndDropItemRoot.item = this;
        myLastParent = transform.parent;
        transform.parent = NGuiDragAndDropItemRoot.root;
        BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);

        itemStack.count = targetStackSize;
        UpdateStack();

        if (sourceContainer != null)
        {
            sourceContainer.grid.OnItemRemoved(sourceContainer.Index);
        }

        // A split only happens when sourceContainer exists, so it is non-null here; the remainder
        // goes back as a new ItemStack.
        if (stayOnSourceStackSize > 0)
        {
            ItemStack rest = new ItemStack(itemStack.itemValue, stayOnSourceStackSize);
            NGuiInvGrid.SetItemInSlot(sourceContainer.grid, sourceContainer.gameObject, rest);
            sourceContainer.grid.OnItemAdded(sourceContainer.Index, rest);
        }

        // Slot colliders are enabled so slots can take the drop, and this item's own collider is
        // disabled while it follows the pointer.
        NGuiInvGrid.EnableSlotColliders(true);
        collider.enabled = false;
    }

    private void PlayClickSound()
    {
        UIButtonSound sound = null;
        if ((sound = transform.GetComponent<UIButtonSound>()) != null)
        {
            NGUITools.PlaySound(sound.audioClip, sound.volume, sound.pitch);
        }
    }

    /// <summary>
    /// The name label shows only while hovered, the id label also needs the slot grid's
    /// IsShowItemId, and the icon moves from z -1 to -2 while hovered.
    /// </summary>
    protected void OnHover(bool isOver)
    {
        if (uilabelName)
        {
            uilabelName.gameObject.SetActive(isOver);
        }

        if (uilabelId && transform.parent != null)
        {
            NGuiDragAndDropContainer dadContainer = transform.parent.GetComponent<NGuiDragAndDropContainer>();
            uilabelId.gameObject.SetActive(isOver && dadContainer != null && dadContainer.grid != null && dadContainer.grid.IsShowItemId);
        }

        if (uiicon)
        {
            uiicon.transform.localPosition = new Vector3(uiicon.transform.localPosition.x, uiicon.transform.localPosition.y, isOver ? -2 : -1);
        }
    }

    public bool IsDragging()
    {
        return draging;
    }
}
