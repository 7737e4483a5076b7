/// <summary>
/// Bundles the game manager, an item entity, the world read from that entity and the id of the
/// owning entity; the item entity must not be null.
/// </summary>
public class ItemWorldData
{
	public IGameManager gameManager;

	public WorldAccess world;

	public EntityItem entityItem;

	public int belongsEntityId;

	public ItemWorldData(IGameManager _gm, ItemValue _itemValue, EntityItem _entityItem, int _belongsEntityId)
	{
		gameManager = _gm;
		world = _entityItem.world;
		entityItem = _entityItem;
		belongsEntityId = _belongsEntityId;
	}
}
