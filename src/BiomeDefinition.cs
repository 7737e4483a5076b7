using System.Collections.Generic;

/// <summary>
/// A biome as the generators see it: the id stored per column in a chunk, and its layers from the
/// surface down.
/// </summary>
public class BiomeDefinition
{
    public byte m_Id;
    public string m_sBiomeName;
    public List<BiomeLayer> m_Layers = new List<BiomeLayer>();

    public BiomeDefinition(byte _id, string _name)
    {
        m_Id = _id;
        m_sBiomeName = _name;
    }

    /// <summary>
    /// The sum of the fixed layer depths; a layer of depth 0 fills whatever lies below them.
    /// </summary>
    public int TotalLayerDepth
    {
        get
        {
            int depth = 0;
            foreach (BiomeLayer layer in m_Layers)
            {
                depth += layer.m_Depth;
            }
            return depth;
        }
    }
}
