/*
 * Builds a four-step stair from four BlockShapePole parts. Each part is turned 90 degrees about z
 * by the same default rotation and shifted 0, 0.25, 0.5 and 0.75 along both x and z. renderFull
 * and GetBounds forward to all four parts with the same BlockValue, so the block's rotation
 * reaches each pole. Rotate only cycles 0 to 3.
 */
using UnityEngine;

public class BlockShapeStairsSixteenth : BlockShapeRotatedAbstract
{
    BlockShapePole[] partUp;

    /// <summary>
    /// These fields are static, so every instance shares them; only the constructor reads them.
    /// </summary>
    protected static Quaternion rot90Up = Quaternion.AngleAxis(90, Vector3.forward);
    protected static Vector3 offs025 = new Vector3(0.25f, 0.0f, 0.25f);
    protected static Vector3 offs050 = new Vector3(0.50f, 0.0f, 0.50f);
    protected static Vector3 offs075 = new Vector3(0.75f, 0.0f, 0.75f);

    public BlockShapeStairsSixteenth()
  {
    partUp = new BlockShapePole[] { new BlockShapePole(), new BlockShapePole(), new BlockShapePole(), new BlockShapePole()};
        // Four slots, one per pole, refilled on every GetBounds call.
        boundsArr = new Bounds[4];
        // partUp[0] keeps its default offset, and the other three step along the diagonal in
        // quarter-block increments.
        partUp[1].vecOffset = offs025;
    partUp[2].vecOffset = offs050;
    partUp[3].vecOffset = offs075;

    partUp[0].rotDefault = rot90Up;
    partUp[1].rotDefault = rot90Up;
    partUp[2].rotDefault = rot90Up;
    partUp[3].rotDefault = rot90Up;
    drawOuterFace = false;
    drawInnerFace = false;
    bRotatedTexturing = 0;
  }

  public override void Init(Block _block)
  {
    base.Init(_block);
    foreach (BlockShapePole p in partUp)
    {
      p.Init(_block);
    }
  }

  protected override void createVertices()
  {
  }

  public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
  {
    partUp[0].renderFull(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
    partUp[1].renderFull(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
    partUp[2].renderFull(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
    partUp[3].renderFull(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
  }

    public override Bounds[] GetBounds(BlockValue _blockValue)
    {
        Bounds[] partUpBnds0 = partUp[0].GetBounds(_blockValue);
        Bounds[] partUpBnds1 = partUp[1].GetBounds(_blockValue);
        Bounds[] partUpBnds2 = partUp[2].GetBounds(_blockValue);
        Bounds[] partUpBnds3 = partUp[3].GetBounds(_blockValue);
        // Only the first box of each pole is kept, in pole order.
        boundsArr[0] = partUpBnds0[0];
        boundsArr[1] = partUpBnds1[0];
        boundsArr[2] = partUpBnds2[0];
        boundsArr[3] = partUpBnds3[0];
        return boundsArr;
    }

    public override byte Rotate(byte _rotation)
    {
        _rotation++;
        // The result always lies in 0 to 3, because 3 and anything larger wrap to 0.
        if (_rotation > 3)
        {
            _rotation = 0;
        }
        return _rotation;
    }

    public override float GetStepHeight(BlockValue _blockValue, BlockFace crossingFace) 
    {
        // Rotations from Rotate stay within the helper's cases, so the result is 0.3 across the
        // one paired face and 1 across the others.
        return BlockShapeStairsQuarter.GetStepHeightOnStairs(_blockValue, crossingFace, 0.3f, 1);
    }

    public override bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace)
    {
        return true;
    }
}
