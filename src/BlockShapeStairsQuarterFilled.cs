/*
 * Builds a stair like the quarter stair, but partUp is a BlockShapeHalf left at its default
 * offset, and only partDown, a BlockShapeQuarter, is moved half a block up. Init, renderFull and
 * GetBounds forward to both parts with the same BlockValue. Rotate cycles 0 to 7, and the step
 * height reuses BlockShapeStairsQuarter.GetStepHeightOnStairs.
 */
using UnityEngine;


public class BlockShapeStairsQuarterFilled : BlockShapeRotatedAbstract
{
    BlockShapeHalf partUp;
    BlockShapeQuarter partDown;
  public BlockShapeStairsQuarterFilled()
  {
    partUp = new BlockShapeHalf();
    partDown = new BlockShapeQuarter();
        boundsArr = new Bounds[2];

        partDown.vecOffset = new Vector3(0, 0.5f, 0);
    drawOuterFace = false;
    drawInnerFace = false;
    bRotatedTexturing = 0;
  }

  public override void Init(Block _block)
  {
    base.Init(_block);
    partUp.Init(_block);
    partDown.Init(_block);
  }

  protected override void createVertices()
  {
  }

  public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
  {
    partUp.renderFull(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
    partDown.renderFull(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
  }

    public override Bounds[] GetBounds(BlockValue _blockValue)
    {
        Bounds[] partUpBounds = partUp.GetBounds(_blockValue);
        Bounds[] partDownBounds = partDown.GetBounds(_blockValue);
        // Only the first box of each part is kept, and the shared two-slot array is overwritten on
        // every call.
        boundsArr[0] = partUpBounds[0];
        boundsArr[1] = partDownBounds[0];
        return boundsArr;
    }

    public override byte Rotate(byte _rotation)
    {
        _rotation++;
        if (_rotation > 7)
        {
            // Value 7 steps to 8 and wraps back to 0.
            _rotation = 0;
        }
        return _rotation;
    }

    public override Quaternion GetPreviewRotation()
    {
        return Quaternion.AngleAxis(180, Vector3.up);
    }

    public override float GetStepHeight(BlockValue _blockValue, BlockFace crossingFace) 
    {
        // Rotations 4 to 7 fall outside the helper's cases and always give 1, whichever face is
        // crossed.
        return BlockShapeStairsQuarter.GetStepHeightOnStairs(_blockValue, crossingFace, 0.3f, 1);
    }

    public override bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace)
    {
        return true;
    }

}
