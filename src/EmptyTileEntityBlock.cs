/// <summary>
/// Replaces the chunk add and remove hooks with empty bodies, so the base Block handling is
/// skipped.
/// </summary>
public class EmptyTileEntityBlock : Block
{
	public override void OnChunkBlockAdded(WorldAccess world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
	}

	public override void OnChunkBlockRemoved(WorldAccess world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
	}
}
