/// <summary>
/// Gives each placed block a loot container tile entity, using a loot list id parsed from the
/// LootList property in Init. Leaving the chunk removes the tile entity. Destroying the block has
/// the game manager drop its contents, credited to the destroying entity. A player touching it
/// calls LootContainerSetEmptyServer for its position.
/// </summary>
public class LootContainerBlock : Block
{
	protected int lootList;

	protected static string PropLootList = "LootList";

	public override void Init()
	{
		base.Init();
		// If the property value does not parse as an integer, lootList becomes 0.
		int.TryParse(Properties.Values[PropLootList], out lootList);
	}

	public override void OnPlayerCollide(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, Entity2 _ea)
	{
		_world.GetGameManager().LootContainerSetEmptyServer(_blockPos.x, _blockPos.y, _blockPos.z);
	}

	public override void OnChunkBlockAdded(WorldAccess world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
		// The tile entity's position is chunk-local in x and z but keeps the world y.
		TileEntity tileEntity = new LootContainer2(_chunk, new Vector3i(World.ToBlockXZ(_x), _y, World.ToBlockXZ(_z)), -1, lootList, new Vector2i(3, 3));
		_chunk.AddTileEntity(tileEntity);
	}

	public override void OnChunkBlockRemoved(WorldAccess world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
		// Removal uses the same chunk-local key as creation, so both must agree.
		_chunk.RemoveTileEntityAt<LootContainer2>((World)world, new Vector3i(World.ToBlockXZ(_x), _y, World.ToBlockXZ(_z)));
	}

	public override void OnBlockDestroyed(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, int _entityId)
	{
		_world.GetGameManager().DropContentOfLootContainer(_blockPos.x, _blockPos.y, _blockPos.z, _entityId);
	}
}
