/// <summary>
/// Notified with the inventory whose contents have just changed.
/// </summary>
public interface IInventoryChangedListener {
    void OnInventoryChanged(Inventory _inventory);
}
