using System.Collections.Generic;

/// <summary>
/// One layer of a biome: its depth (0 = down to the bottom), its block and the resources that can
/// replace that block, with their probabilities summed up in order.
/// </summary>
public class BiomeLayer
{
    public class LayerBlock
    {
        public BlockValue m_BlockValue;

        public LayerBlock(BlockValue _blockValue)
        {
            m_BlockValue = _blockValue;
        }
    }

    public int m_Depth;
    public LayerBlock m_Block;
    public List<LayerBlock> m_Resources = new List<LayerBlock>();
    public List<float> m_ResourceProbsSum = new List<float>();

    public BiomeLayer(int _depth, BlockValue _block)
    {
        m_Depth = _depth;
        m_Block = new LayerBlock(_block);
    }

    public float TotalResourceProb
    {
        get { return m_ResourceProbsSum.Count == 0 ? 0f : m_ResourceProbsSum[m_ResourceProbsSum.Count - 1]; }
    }
}
