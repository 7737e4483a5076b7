/// <summary>
/// A soil-dependent block built unrotated. DropIfUnsupported sets its cell straight to air whenever
/// CanBeReplaced is false.
/// </summary>
public class UnsupportedBlock2 : SoilDependentBlock
{
	public UnsupportedBlock2()
	{
		SetRotated(_b: false);
	}

	public override void DropIfUnsupported(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue)
	{
		if (!CanBeReplaced(_world, _x, _y, _z, _blockValue))
		{
			_world.SetBlockRPC(new Vector3i(_x, _y, _z), BlockValue.Air);
		}
	}
}
