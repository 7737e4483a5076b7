/// <summary>
/// Keeps a TileEntityGeneric in the chunk for each block of this kind. It is added when the block
/// enters the chunk and removed when it leaves, keyed by chunk-local x and z with world y.
/// </summary>
public class TileEntityBlock : Block
{
	public override void OnChunkBlockAdded(WorldAccess world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
		_chunk.AddTileEntity(new TileEntityGeneric(_chunk, new Vector3i(World.ToBlockXZ(_x), _y, World.ToBlockXZ(_z)), 0));
	}

	public override void OnChunkBlockRemoved(WorldAccess world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
		_chunk.RemoveTileEntityAt<TileEntityGeneric>((World)world, new Vector3i(World.ToBlockXZ(_x), _y, World.ToBlockXZ(_z)));
	}
}
