/// <summary>
/// Caches the Lighting values of a 3 by 3 by 3 neighbourhood around one block.
/// SetBlockCacheAndPosition must run first: it sets the neighbour chunks, the centre position and
/// the centre block's stability. While disabled, every read returns Lighting.one. Otherwise a read
/// whose flag is unset fetches sun and block light from the neighbour chunk chosen by the x/z
/// offset, using chunk-local masked coordinates. Only the setter marks a flag, so unset entries are
/// re-read on every access.
/// </summary>
public class Lighting3DArray : Array3DWithOffset<Lighting>
{
    private ChunkCacheNeighborBlocks blocks;
    private Vector3i blockPos;
    private byte stability;
    private bool m_bEnabled;
    private bool[,,] flags = new bool[3, 3, 3];

    public Lighting3DArray() : base(3, 3, 3)
    {

    }

    public void SetEnabled(bool _bEnabled)
    {
        m_bEnabled = _bEnabled;
    }

    public void SetBlockCacheAndPosition(ChunkCacheNeighborBlocks _nBlocks, Vector3i _blockPos)
    {
        blocks = _nBlocks;
        blockPos = _blockPos;
        stability = blocks.Chunk(0, 0).GetStability(_blockPos.x, _blockPos.y, _blockPos.z);
    }

    private Lighting ReadLight(Chunk _c, int _x, int _y, int _z)
    {
        _x = _x & WorldAccess.ChunkBlockXMask;
        _z = _z & WorldAccess.ChunkBlockZMask;
        return new Lighting(_c.getLight(_x, _y, _z, Chunk.LIGHT_TYPE.SUN), _c.getLight(_x, _y, _z, Chunk.LIGHT_TYPE.BLOCK), stability);
    }

    public override Lighting this[int _x, int _y, int _z]
    {
        get
        {
            if (!m_bEnabled)
            {
                return Lighting.one;
            }

            if (!flags[_x + addX, _y + addY, _z + addZ])
            {
                this.data[_x + addX, _y + addY, _z + addZ] = ReadLight(blocks.Chunk(_x, _z), blockPos.x + _x, blockPos.y + _y, blockPos.z + _z);
            }
            return this.data[_x + addX, _y + addY, _z + addZ];
        }
        set
        {
            this.data[_x + addX, _y + addY, _z + addZ] = value;
            flags[_x + addX, _y + addY, _z + addZ] = true;
        }
    }
}
