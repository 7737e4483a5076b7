using System;

/// <summary>
/// Something placed on a chunk's surface. Decorate takes a chunk-local position and says whether
/// the decoration went there; BlockSize is the footprint it takes.
/// </summary>
public abstract class Decoration
{
    protected World m_World;
    protected WorldBiomeProvider m_BiomeProvider;
    protected WorldBiomeProvider.Biome m_CurrentBiome;

    public Decoration(World _world, WorldBiomeProvider _biomeProvider)
    {
        m_World = _world;
        m_BiomeProvider = _biomeProvider;
    }

    public abstract Vector3i BlockSize { get; }

    public abstract bool Decorate(Chunk _chunk, Vector3i _localBlockPosition, System.Random _random);

    /// <summary>
    /// True when every cell of the footprint from _y up to the decoration's height is air, as far
    /// as the footprint lies inside this chunk.
    /// </summary>
    protected bool TheSpaceAroundTrunkHereIsEmpty(Chunk _c, int _x, int _y, int _z, System.Random _random)
    {
        Vector3i size = BlockSize;
        int minX = Math.Max(0, _x - size.x / 2);
        int maxX = Math.Min(WorldAccess.ChunkBlockXDim, _x - size.x / 2 + size.x);
        int minZ = Math.Max(0, _z - size.z / 2);
        int maxZ = Math.Min(WorldAccess.ChunkBlockZDim, _z - size.z / 2 + size.z);
        int maxY = Math.Min(WorldAccess.ChunkBlockYDim, _y + size.y);
        for (int x = minX; x < maxX; x++)
        {
            for (int z = minZ; z < maxZ; z++)
            {
                int offset = ChunkBlockStore.GetWrappedIndex(x, z);
                for (int y = _y; y < maxY; y++)
                {
                    if (_c.GetBlock(offset, y).type != 0)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
}
