/// <summary>
/// A flowing liquid that loses three levels per sideways step instead of one, so it spreads a
/// shorter distance.
/// </summary>
public class ExtendedFlowBlock : FlowingLiquidBlock
{
	public override byte GetFlowLevel()
	{
		return 3;
	}
}
