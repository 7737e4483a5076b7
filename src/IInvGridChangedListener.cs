/*
 * Notified when an item stack is added to or removed from one slot of an inventory grid.
 */
using UnityEngine;

public interface IInvGridChangedListener {
    void OnInvGridItemRemoved(NGuiInvGrid _invGrid, int _idx, ItemStack _itemStack);
    void OnInvGridItemAdded(NGuiInvGrid _invGrid, int _idx, ItemStack _itemStack);
}
