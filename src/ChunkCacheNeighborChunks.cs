/// <summary>
/// Gathers a chunk and its eight horizontal neighbours at the same Y from an IChunkAccess into a
/// 3x3 grid addressed by offsets -1 to 1. Init stops and returns false at the first neighbour
/// lookup that yields null, leaving later cells as they were. A true result means all nine cells
/// hold chunks from this call.
/// </summary>
public class ChunkCacheNeighborChunks
{
    private IChunkAccess chunkAccess;
    private Chunk[,] chunks = new Chunk[3, 3];

    public ChunkCacheNeighborChunks(IChunkAccess _world) => this.chunkAccess = _world;

    /// <summary>
    /// Lookup order is -x, +x, -z, +z, then the four diagonals.
    /// </summary>
    public bool Init(Chunk _chunk)
    {
        this[0, 0] = _chunk;
        this[-1, 0] = this.chunkAccess.GetChunk(_chunk.X - 1, _chunk.Y, _chunk.Z);

        if (this[-1, 0] == null)
            return false;
        this[1, 0] = this.chunkAccess.GetChunk(_chunk.X + 1, _chunk.Y, _chunk.Z);

        if (this[1, 0] == null)
            return false;
        this[0, -1] = this.chunkAccess.GetChunk(_chunk.X, _chunk.Y, _chunk.Z - 1);

        if (this[0, -1] == null)
            return false;
        this[0, 1] = this.chunkAccess.GetChunk(_chunk.X, _chunk.Y, _chunk.Z + 1);

        if (this[0, 1] == null)
            return false;
        this[-1, -1] = this.chunkAccess.GetChunk(_chunk.X - 1, _chunk.Y, _chunk.Z - 1);

        if (this[-1, -1] == null)
            return false;
        this[1, -1] = this.chunkAccess.GetChunk(_chunk.X + 1, _chunk.Y, _chunk.Z - 1);

        if (this[1, -1] == null)
            return false;
        this[-1, 1] = this.chunkAccess.GetChunk(_chunk.X - 1, _chunk.Y, _chunk.Z + 1);

        if (this[-1, 1] == null)
            return false;
        this[1, 1] = this.chunkAccess.GetChunk(_chunk.X + 1, _chunk.Y, _chunk.Z + 1);

        if (this[1, 1] == null)
            return false;
        return true;
    }

    /// <summary>
    /// Both indexes must be -1, 0 or 1; anything else throws IndexOutOfRangeException.
    /// </summary>
    public Chunk this[int x, int y]
    {
        get => this.chunks[x + 1, y + 1];
        set => this.chunks[x + 1, y + 1] = value;
    }
}
