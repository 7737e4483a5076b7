/// <summary>
/// Item type that can't be held or dropped, named "unknown." followed by its itemID.
/// </summary>
public class ItemUnknown : ItemClass
{
	public ItemUnknown()
	{
		this.bCanHold = false;
	}

	public override void Init()
	{
		this.setItemName("unknown." + this.itemID);
	}

	public override bool CanDrop()
	{
		return false;
	}
}
