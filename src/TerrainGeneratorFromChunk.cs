/// <summary>
/// Supplies terrain from a chunk that must be set with SetTerrainChunk before generation. The
/// height is that chunk's height map at the block-local x/z, and terrain exists wherever the block
/// type is non-zero.
/// </summary>
internal class TerrainGeneratorFromChunk : TerrainGeneratorWithBiomeResource
{
    private Chunk m_TerrainChunk;

    public TerrainGeneratorFromChunk(IBiomeProvider _biomeProvider) : base(_biomeProvider)
    {
    }

    protected override byte getHeightAt(int _x, int _z)
    {
        return m_TerrainChunk.HeightMap(World.toBlockXZ(_x), World.toBlockXZ(_z));
    }

    protected override bool isTerrainAt(int _xzOffs, int _y)
    {
        return m_TerrainChunk.GetBlock(_xzOffs, _y).type != 0;
    }

    public void SetTerrainChunk(Chunk _terrainChunk)
    {
        m_TerrainChunk = _terrainChunk;
    }
}
