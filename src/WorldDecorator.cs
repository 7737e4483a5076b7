using System;
using System.Collections.Generic;

/// <summary>
/// Offers each surface column of a chunk to the decorations in turn; the first that takes it
/// closes its footprint for the rest. The allowed flags are per chunk-local column and hold the
/// last decorated chunk, so the dynamic decorators can read them right after.
/// </summary>
public class WorldDecorator : IWorldDecorator
{
    private List<Decoration> m_Decorations = new List<Decoration>();
    private EnumDecoAllowed[,] m_DecoAllowed = new EnumDecoAllowed[WorldAccess.ChunkBlockXDim, WorldAccess.ChunkBlockZDim];

    /// <summary>
    /// The exit chance comes first, so it leaves 30 percent of the columns bare; then the rest,
    /// biggest footprint first.
    /// </summary>
    public WorldDecorator(World _world, WorldBiomeProvider _biomeProvider)
    {
        m_Decorations.Add(new ExitChangeDecoration(_world, _biomeProvider));
        m_Decorations.Add(new BigItemDecorator(_world, _biomeProvider));
        m_Decorations.Add(new PineTreeDecorator(_world, _biomeProvider));
        m_Decorations.Add(new StandardTreeDecorator(_world, _biomeProvider));
        m_Decorations.Add(new PalmTreeDecorator(_world, _biomeProvider));
        m_Decorations.Add(new JagerStandDecorator(_world, _biomeProvider));
        m_Decorations.Add(new TopSoilDecorator(_world, _biomeProvider));
    }

    public void Decorate(World _world, Chunk _chunk, System.Random _random)
    {
        Array.Clear(m_DecoAllowed, 0, m_DecoAllowed.Length);
        for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++)
        {
            for (int z = 0; z < WorldAccess.ChunkBlockZDim; z++)
            {
                if (m_DecoAllowed[x, z] != EnumDecoAllowed.Everything)
                {
                    continue;
                }
                // The first cell above the surface.
                Vector3i pos = new Vector3i(x, _chunk.HeightMap(x, z) + 1, z);
                foreach (Decoration deco in m_Decorations)
                {
                    if (deco.Decorate(_chunk, pos, _random))
                    {
                        closeFootprint(pos, deco.BlockSize);
                        break;
                    }
                }
            }
        }
    }

    private void closeFootprint(Vector3i _pos, Vector3i _size)
    {
        int minX = Math.Max(0, _pos.x - _size.x / 2);
        int maxX = Math.Min(WorldAccess.ChunkBlockXDim, _pos.x - _size.x / 2 + _size.x);
        int minZ = Math.Max(0, _pos.z - _size.z / 2);
        int maxZ = Math.Min(WorldAccess.ChunkBlockZDim, _pos.z - _size.z / 2 + _size.z);
        for (int x = minX; x < maxX; x++)
        {
            for (int z = minZ; z < maxZ; z++)
            {
                SetDecoAllowedAt(x, z, EnumDecoAllowed.Nothing);
            }
        }
    }

    public EnumDecoAllowed GetDecoAllowedAt(int x, int z)
    {
        return m_DecoAllowed[x, z];
    }

    public void SetDecoAllowedAt(int x, int z, EnumDecoAllowed _newVal)
    {
        m_DecoAllowed[x, z] = _newVal;
    }
}
