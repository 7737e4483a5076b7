/// <summary>
/// Fills a chunk column by column from a height and biome layers. For each column, the abstract
/// getHeightAt gives the height, which is stored as both TerrainHeight and the chunk height, and
/// the biome id is recorded. A column without a biome keeps its blocks. Layers are then laid
/// downward from the height; a layer depth of 0 means height - TotalLayerDepth + 1, so with height
/// 60 and total 10 that is 51. At each level where isTerrainAt holds (by default every level), one
/// random draw below TotalResourceProb picks the first resource whose running sum exceeds it,
/// otherwise the layer's block. With sums 0.05 and 0.1, a draw of 0.07 picks the second resource.
/// Levels that isTerrainAt rejects still use up layer depth.
/// </summary>
public abstract class TerrainGeneratorWithBiomeResource : ITerrainGenerator
{
    private IBiomeProvider m_BiomeProvider;

    protected abstract byte getHeightAt(int _xWorld, int _zWorld);

    public TerrainGeneratorWithBiomeResource(IBiomeProvider _biomeProvider)
    {
        m_BiomeProvider = _biomeProvider;
    }

    protected virtual bool isTerrainAt(int _xzOffs, int _y)
    {
        return true;
    }

    public void GenerateTerrain(World _world, Chunk _chunk, System.Random _random)
    {
        for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++)
        {
            for (int z = 0; z < WorldAccess.ChunkBlockZDim; z++)
            {
                int worldX = _chunk.getBlockWorldPosX(x);
                int worldZ = _chunk.getBlockWorldPosZ(z);
                byte _height = getHeightAt(worldX, worldZ);
                _chunk.TerrainHeight[x, z] = _height;
                _chunk.SetHeight(x, z, _height);

                BiomeDefinition _biome = m_BiomeProvider.GetBiomeAt(worldX, worldZ);
                if (_biome == null)
                {
                    continue;
                }

                _chunk.SetBlockBiomeId(x, z, _biome.m_Id);

                int y = _height;
                int _chunkOffset = ChunkBlockStore.GetWrappedIndex(x, z);
                for (int i = 0; i < _biome.m_Layers.Count && y >= 0; i++)
                {
                    BiomeLayer _layer = _biome.m_Layers[i];
                    int _depth = _layer.m_Depth;
                    if (_depth == 0)
                    {
                        _depth = _height - _biome.TotalLayerDepth + 1;
                    }

                    for (int d = 0; d < _depth && y >= 0; d++, y--)
                    {
                        if (isTerrainAt(_chunkOffset, y))
                        {
                            double _prob = _random.NextDouble();
                            if (_prob < _layer.TotalResourceProb)
                            {
                                for (int r = 0; r < _layer.m_ResourceProbsSum.Count; r++)
                                {
                                    if (_prob < _layer.m_ResourceProbsSum[r])
                                    {
                                        _chunk.SetBlockRaw(_chunkOffset, y, _layer.m_Resources[r].m_BlockValue);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                _chunk.SetBlockRaw(_chunkOffset, y, _layer.m_Block.m_BlockValue);
                            }
                        }
                    }
                }
            }
        }
    }
}
