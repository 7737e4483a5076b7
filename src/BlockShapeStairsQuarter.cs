/*
 * Makes a two-step stair from two BlockShapeQuarter slabs and draws no geometry of its own.
 * partDown gets an offset half a block up and partUp an offset half a block along z. Both parts
 * receive the same BlockValue, so they share its rotation. Init, renderFull and GetBounds forward
 * to the parts, and Rotate cycles values 0 to 7.
 */
using UnityEngine;


public class BlockShapeStairsQuarter : BlockShapeRotatedAbstract
{
    BlockShapeQuarter partUp;
    BlockShapeQuarter partDown;
  public BlockShapeStairsQuarter()
  {
    partUp = new BlockShapeQuarter();
    partDown = new BlockShapeQuarter();
        boundsArr = new Bounds[2];

        partDown.vecOffset = new Vector3(0, 0.5f, 0);
    partUp.vecOffset = new Vector3(0, 0.0f, 0.5f);
    drawOuterFace = false;
    drawInnerFace = false;
    bRotatedTexturing = 0;
  }

  public override void Init(Block _block)
  {
    // The parts are separate shape objects, so each gets Init with the same block as this one.
    base.Init(_block);
    partUp.Init(_block);
    partDown.Init(_block);
  }

  /// <summary>
  /// Left empty because the geometry comes from the two parts.
  /// </summary>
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
        // Only the first box of each part is kept, with the up part first, and the shared array is
        // overwritten on every call.
        boundsArr[0] = partUpBounds[0];
        boundsArr[1] = partDownBounds[0];
        return boundsArr;
    }

    public override byte Rotate(byte _rotation)
    {
        _rotation++;
        // A value that reaches 8 or more after the increment wraps to 0.
        if (_rotation > 7) {
            _rotation = 0;
        }
        return _rotation;
    }

    public override Quaternion GetPreviewRotation()
    {
        return Quaternion.AngleAxis(180, Vector3.up);
    }

    public static float GetStepHeightOnStairs(BlockValue _blockValue, BlockFace crossingFace, float _stepHeightSmall, float _stepHeightBig)
    {
        // Same rule as the slope helper: the small height applies only across the face paired with
        // rotations 0 to 3, and the big one across any other face. Rotations 4 to 7, or higher,
        // give 1.
        float num = 1f;
        switch (_blockValue.rotation)
        {
            case 3: num = ((crossingFace == BlockFace.East) ? _stepHeightSmall : _stepHeightBig); break;
            case 2: num = ((crossingFace == BlockFace.North) ? _stepHeightSmall : _stepHeightBig); break;
            case 1: num = ((crossingFace == BlockFace.West) ? _stepHeightSmall : _stepHeightBig); break;
            case 0: num = ((crossingFace == BlockFace.South) ? _stepHeightSmall : _stepHeightBig); break;
        }
        return num;
    }

    public override float GetStepHeight(BlockValue _blockValue, BlockFace crossingFace) 
    {
        return GetStepHeightOnStairs(_blockValue, crossingFace, 0.3f, 1);
    }

    public override bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace)
    {
        return true;
    }


}
