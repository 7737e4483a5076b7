/// <summary>
/// A door: StateBit1 of Meta2 marks it open, and an open door blocks no movement.
/// </summary>
public class DoorBlock : Block
{
	public bool IsOpen(WorldAccess _world, int _x, int _y, int _z)
	{
		return IsOpen(_world.GetBlock(_x, _y, _z));
	}

	public static bool IsOpen(BlockValue _blockValue)
	{
		return (_blockValue.Meta2 & StateBit1) != 0;
	}

	/// <summary>
	/// Activated, a shut door opens and an open one shuts, as a block change every player gets.
	/// </summary>
	public override bool OnPickedUp(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, Entity2 _player)
	{
		_blockValue.Meta2 = (byte)(_blockValue.Meta2 ^ StateBit1);
		_world.SetBlockRPC(_blockPos, _blockValue);
		return true;
	}

	public override bool IsBlockedOnFace(BlockValue _blockDef, BlockFace _face)
	{
		return !IsOpen(_blockDef) && base.IsBlockedOnFace(_blockDef, _face);
	}
}
