/// <summary>
/// Holds the state of one item action: its inventory data, action index and last use time.
/// </summary>
public class ItemActionData
{
	public ItemActionData(ItemInventoryData _inventoryData, int _indexInEntityOfAction)
	{
		this.invData = _inventoryData;
		this.indexInEntityOfAction = _indexInEntityOfAction;
	}

	public ItemInventoryData invData;
	public float lastUseTime;
	public int indexInEntityOfAction;
}
