/// <summary>
/// Contract for objects that are told when a chest slot's item stack changes.
/// </summary>
public interface IChestContentsListener
{
  void OnTileEntityChestChanged(int _slot, ItemStack _itemData);
}
