/*
 * Hands all drawing to one inner BlockShapeBillboardLeaves1, which Init gives this shape's mesh
 * index and then initialises with the same block.
 */
using UnityEngine;

public class BlockShapeBush : BlockShapeBillboardAbstract
{
    private BlockShape[] m_ShapesArray = new BlockShape[]
    {
        new BlockShapeBillboardLeaves1()
    };
    public BlockShapeBush()
    {
    }
    public override void Init(Block _block)
    {
        base.Init(_block);
        for (int i = 0; i < this.m_ShapesArray.Length; i++)
        {
            // The index is copied before the inner Init runs, so that call already sees this
            // shape's mesh index.
            this.m_ShapesArray[i].meshIndex = this.meshIndex;
        }
        foreach (BlockShape blockShape in this.m_ShapesArray)
        {
            blockShape.Init(_block);
        }
    }
    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        this.m_ShapesArray[0].renderFull(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
    }
}
