/// <summary>
/// The state of the item in one inventory slot while it is held: the item, its stack and the
/// rotation the player picked for placing it (0: the block's placement rule decides).
/// </summary>
public class ItemInventoryData
{
	public ItemClass item;

	public ItemStack itemStack;

	public byte rotation;

	public Entity2 holdingEntity;

	public ItemActionData attackActionData;

	public ItemActionData useActionData;

	public WorldRayHitInfoExt hitInfo = new WorldRayHitInfoExt();

	public ItemInventoryData(ItemClass _item, ItemStack _itemStack)
	{
		item = _item;
		itemStack = _itemStack;
		attackActionData = new ItemActionData(this, 0);
		useActionData = new ItemActionData(this, 1);
	}
}
