/// <summary>
/// Drag source that quotes a price for the item stack being dragged.
/// </summary>
public interface IItemDataDragSource {
    int DragSourceGetPrice(ItemStack _data);
}
