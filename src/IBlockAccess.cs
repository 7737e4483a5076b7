/// <summary>
/// Read access to the block value at an integer world position.
/// </summary>
public interface IBlockAccess {
    BlockValue GetBlock(int x, int y, int z);
}
