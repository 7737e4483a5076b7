/// <summary>
/// Init names the block from its id and gives it Block2.Air as its material.
/// </summary>
public class BlockAir : Block
{
    public BlockAir()
    {
    }

    public override void Init()
    {
        this.SetBlockName("unknown." + this.BlockId);
        this.Material = Block2.Air;
    }
}
