/// <summary>
/// Removes a paired sibling block along with this one. After the base removal, it checks the four
/// horizontal neighbours in the order +x, +z, -x, -z and turns only the first whose type matches
/// SiblingBlockValue into air.
/// </summary>
public class DependentBlock : Block
{
	public override void OnChunkBlockRemoved(WorldAccess _world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
		base.OnChunkBlockRemoved(_world, _chunk, _x, _y, _z, _blockValue);
		if (_world.GetBlock(new Vector3i(_x + 1, _y, _z)).type == SiblingBlockValue.type)
		{
			// The chunk is looked up from the neighbour's world position, which can be a different
			// chunk at an edge, and World.ToBlockXZ/ToBlockY turn that position into chunk-local
			// coordinates.
			_world.GetChunkFromWorldPos(_x + 1, _y, _z).SetBlock(_world, World.ToBlockXZ(_x + 1), World.ToBlockY(_y), World.ToBlockXZ(_z), BlockValue.Air);
		}
		else if (_world.GetBlock(new Vector3i(_x, _y, _z + 1)).type == SiblingBlockValue.type)
		{
			_world.GetChunkFromWorldPos(_x, _y, _z + 1).SetBlock(_world, World.ToBlockXZ(_x), World.ToBlockY(_y), World.ToBlockXZ(_z + 1), BlockValue.Air);
		}
		else if (_world.GetBlock(new Vector3i(_x - 1, _y, _z)).type == SiblingBlockValue.type)
		{
			_world.GetChunkFromWorldPos(_x - 1, _y, _z).SetBlock(_world, World.ToBlockXZ(_x - 1), World.ToBlockY(_y), World.ToBlockXZ(_z), BlockValue.Air);
		}
		else if (_world.GetBlock(new Vector3i(_x, _y, _z - 1)).type == SiblingBlockValue.type)
		{
			_world.GetChunkFromWorldPos(_x, _y, _z - 1).SetBlock(_world, World.ToBlockXZ(_x), World.ToBlockY(_y), World.ToBlockXZ(_z - 1), BlockValue.Air);
		}
	}
}
