/*
 * Defines a slab half a block tall and half a block deep that spans the block's full width, built
 * on BlockShapeHalf. Rotations 0 to 7 use the base class orientations, and 8 to 11 add a set that
 * lays the slab on its side. Rotate cycles through all twelve values.
 */
using UnityEngine;

public class BlockShapeQuarter : BlockShapeHalf
{
  public BlockShapeQuarter()
  {
  }

  protected override void createVertices()
  {
    // The first four corners lie on the z = 0 face, and the last four repeat them at z = 0.5; the
    // top corners sit at height 0.5.
    vertices = new Vector3[]
    {
      new Vector3(0f,  0f,  0f),
      new Vector3(0f,  0.5f,  0f),
      new Vector3(1f,  0.5f,  0f),
      new Vector3(1f,  0f,  0f),
      new Vector3(0f,  0f,  0.5f),
      new Vector3(0f,  0.5f,  0.5f),
      new Vector3(1f,  0.5f,  0.5f),
      new Vector3(1f,  0f,  0.5f)
    };
  }

    public override Quaternion GetRotation(BlockValue _blockValue)
    {
        Quaternion rot = Quaternion.identity;
        switch (_blockValue.rotation)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
                return base.GetRotation(_blockValue);
            case 8:
                // Value 8 turns 90 degrees about z. Values 9 to 11 then spin that result 90, 180
                // and 270 degrees about y, with the right-hand factor applied first.
                rot = Quaternion.AngleAxis(90, Vector3.forward);
                break;
            case 9:
                rot = Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(90, Vector3.forward);
                break;
            case 10:
                rot = Quaternion.AngleAxis(180, Vector3.up) * Quaternion.AngleAxis(90, Vector3.forward);
                break;
            case 11:
                rot = Quaternion.AngleAxis(270, Vector3.up) * Quaternion.AngleAxis(90, Vector3.forward);
                break;
            default:
                break;
        }
        return rot;
    }

    public override byte Rotate(byte _metadata)
    {
        // Cycles 0 through 11, so 11 becomes 12 and then wraps to 0.
        _metadata++;
        if (_metadata > 11)
            _metadata = 0;
        return _metadata;
    }
}
