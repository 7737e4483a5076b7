/// <summary>
/// A two-cell spawn point. Placement needs the neighbouring cell chosen by rotation to be air. When
/// a player sets the block, its position is added to the player's SpawnPoints and the sibling block
/// is placed there with the same rotation. Removal runs DependentBlock's sibling cleanup, then
/// notifies the game manager.
/// </summary>
public class SpawnPointBlock : DependentBlock
{
	private Vector3i GetSiblingOffset(int rotation)
	{
		// Rotations 0 to 3 point +z, +x, -z, -x; any other value gives zero, which points the
		// check and the sibling at this block's own cell.
		switch (rotation)
		{
		case 0:
			return new Vector3i(0, 0, 1);
		case 1:
			return new Vector3i(1, 0, 0);
		case 2:
			return new Vector3i(0, 0, -1);
		case 3:
			return new Vector3i(-1, 0, 0);
		default:
			return Vector3i.zero;
		}
	}

	public override bool CanPlaceBlockAt(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue)
	{
		if (!base.CanPlaceBlockAt(_world, _blockPos, _blockValue))
		{
			return false;
		}
		return _world.GetBlock(_blockPos + GetSiblingOffset(_blockValue.Rotation)).Equals(BlockValue.Air);
	}

	public override BlockValue UpdateBlockValue(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, Entity2 _ea)
	{
		// Other entities get the value back unchanged, with no sibling and no spawn point.
		if (_ea is EntityPlayer)
		{
			((EntityPlayer)(object)_ea).SpawnPoints.Add(_blockPos);
			BlockValue siblingValue = SiblingBlockValue;
			siblingValue.Rotation = _blockValue.Rotation;
			_world.SetBlockRPC(_blockPos + GetSiblingOffset(_blockValue.Rotation), siblingValue);
		}
		return _blockValue;
	}

	public override void OnChunkBlockRemoved(WorldAccess _world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
		base.OnChunkBlockRemoved(_world, _chunk, _x, _y, _z, _blockValue);
		_world.GetGameManager().SpawnPointRemoved(_x, _y, _z);
	}
}
