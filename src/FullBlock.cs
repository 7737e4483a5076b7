/// <summary>
/// Plain block that only reports itself as randomly ticked.
/// </summary>
public class FullBlock : Block
{
    public FullBlock() { }
    public override bool IsRandomlyTicked() { return true; }
}
