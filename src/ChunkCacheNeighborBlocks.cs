/// <summary>
/// Gives the blocks around one column through relative offsets -1 to 1 in x and z, hiding chunk
/// borders. Init stores two 3x3 grids, with offset d at slot d + 1: for each of the nine offsets,
/// the chunk that holds that column and the column's index inside that chunk. The indexer combines
/// the two with a height.
/// </summary>
public class ChunkCacheNeighborBlocks
{
    private Chunk[,] nChunks = new Chunk[3, 3];
    private int[,] blockIDsX = new int[3, 3];

    public ChunkCacheNeighborBlocks()
    {
    }

    /// <summary>
    /// Takes the centre chunk for an offset unless the block sits on that chunk's edge, and
    /// otherwise the matching neighbour from the cache. Example: with _bX at ChunkBlockXDim - 1 and
    /// _bZ in the interior, both the +x cell and the +x +z cell get _nChunks[1, 0].
    /// </summary>
    public void Init(ChunkCacheNeighborChunks _nChunks, int _bX, int _bZ)
    {
        this.InitBlockIndices(_bX, _bZ);
        this.nChunks[1, 1] = _nChunks[0, 0];
        this.nChunks[2, 1] = _bX < WorldAccess.ChunkBlockXDim - 1 ? _nChunks[0, 0] : _nChunks[1, 0];
        this.nChunks[1, 2] = _bZ < WorldAccess.ChunkBlockZDim - 1 ? _nChunks[0, 0] : _nChunks[0, 1];
        this.nChunks[0, 1] = _bX > 0 ? _nChunks[0, 0] : _nChunks[-1, 0];
        this.nChunks[1, 0] = _bZ > 0 ? _nChunks[0, 0] : _nChunks[0, -1];
        this.nChunks[0, 0] = _bX > 0
            ? (_bZ > 0 ? _nChunks[0, 0] : _nChunks[0, -1])
            : (_bZ > 0 ? _nChunks[-1, 0] : _nChunks[-1, -1]);
        this.nChunks[0, 2] = _bX > 0
            ? (_bZ < WorldAccess.ChunkBlockZDim - 1 ? _nChunks[0, 0] : _nChunks[0, 1])
            : (_bZ < WorldAccess.ChunkBlockZDim - 1 ? _nChunks[-1, 0] : _nChunks[-1, 1]);
        this.nChunks[2, 0] = _bX < WorldAccess.ChunkBlockXDim - 1
            ? (_bZ > 0 ? _nChunks[0, 0] : _nChunks[0, -1])
            : (_bZ > 0 ? _nChunks[1, 0] : _nChunks[1, -1]);
        this.nChunks[2, 2] = _bX < WorldAccess.ChunkBlockXDim - 1
            ? (_bZ < WorldAccess.ChunkBlockZDim - 1 ? _nChunks[0, 0] : _nChunks[0, 1])
            : (_bZ < WorldAccess.ChunkBlockZDim - 1 ? _nChunks[1, 0] : _nChunks[1, 1]);
    }

    /// <summary>
    /// Looks chunks up by world position and sets only the centre, +x, +z and +x +z chunk cells.
    /// The other five cells keep their previous contents, while all nine block indices are
    /// recomputed.
    /// </summary>
    public void Init(WorldAccess _world, int _worldX, int _worldZ)
    {
        int blockX = World.toBlockXZ(_worldX);
        int z = World.toBlockXZ(_worldZ);
        this.InitBlockIndices(blockX, z);
        this.nChunks[1, 1] = _world.GetChunkFromWorldPos(_worldX, 0, _worldZ);
        this.nChunks[2, 1] = blockX < WorldAccess.ChunkBlockXDim - 1
            ? this.nChunks[1, 1]
            : _world.GetChunkFromWorldPos(_worldX + 1, 0, _worldZ);
        this.nChunks[1, 2] = z < WorldAccess.ChunkBlockZDim - 1
            ? this.nChunks[1, 1]
            : _world.GetChunkFromWorldPos(_worldX, 0, _worldZ + 1);
        // The diagonal reuses a chunk already fetched when only one axis crosses a border, and
        // does a fresh lookup only when both axes do.
        this.nChunks[2, 2] = blockX < WorldAccess.ChunkBlockXDim - 1
            ? (z < WorldAccess.ChunkBlockZDim - 1
                ? this.nChunks[1, 1]
                : this.nChunks[1, 2])
            : (z < WorldAccess.ChunkBlockZDim - 1
                ? this.nChunks[2, 1]
                : _world.GetChunkFromWorldPos(_worldX + 1, 0, _worldZ + 1));
    }

    /// <summary>
    /// GetWrappedIndex receives coordinates up to one step outside the chunk on each side, such as
    /// -1.
    /// </summary>
    private void InitBlockIndices(int _x, int _z)
    {
        this.blockIDsX[1, 1] = ChunkBlockStore.GetWrappedIndex(_x, _z);
        this.blockIDsX[2, 1] = ChunkBlockStore.GetWrappedIndex(_x + 1, _z);
        this.blockIDsX[1, 2] = ChunkBlockStore.GetWrappedIndex(_x, _z + 1);
        this.blockIDsX[0, 1] = ChunkBlockStore.GetWrappedIndex(_x - 1, _z);
        this.blockIDsX[1, 0] = ChunkBlockStore.GetWrappedIndex(_x, _z - 1);
        this.blockIDsX[2, 2] = ChunkBlockStore.GetWrappedIndex(_x + 1, _z + 1);
        this.blockIDsX[0, 0] = ChunkBlockStore.GetWrappedIndex(_x - 1, _z - 1);
        this.blockIDsX[0, 2] = ChunkBlockStore.GetWrappedIndex(_x - 1, _z + 1);
        this.blockIDsX[2, 0] = ChunkBlockStore.GetWrappedIndex(_x + 1, _z - 1);
    }

    public Chunk Chunk(int x, int z) => this.nChunks[x + 1, z + 1];

    public BlockValue this[int relx, int absy, int relz]
    {
        get => this.nChunks[relx + 1, relz + 1].GetBlock(this.blockIDsX[relx + 1, relz + 1], absy);
    }
}
