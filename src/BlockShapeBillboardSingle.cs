/// <summary>
/// One upright plane (a sign) that turns with the block.
/// </summary>
public class BlockShapeBillboardSingle : BlockShapeBillboardRotatedAbstract
{
	public BlockShapeBillboardSingle()
	{
	}
}
