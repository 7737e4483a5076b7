/// <summary>
/// The tile entity of TileEntityBlock: a spawner that keeps track of the entities it made.
/// </summary>
public class TileEntityGeneric : MobSpawnerTileEntity
{
	public TileEntityGeneric(Chunk _chunk, Vector3i _localChunkPos, int _entityId) : base(_chunk, _localChunkPos, _entityId)
	{
	}
}
