/*
 * Defines a cube 0.25 on each side at the block's origin corner, built on BlockShapeEighth, with
 * two rotation values that shift it within the cell.
 */
using UnityEngine;

public class BlockShapeSixteenth : BlockShapeEighth
{
  public BlockShapeSixteenth()
  {
    bRotatedTexturing = 255;
  }

  protected override void createVertices()
  {
    vertices = new Vector3[8]
    {
       new Vector3(0,0,0),
       new Vector3(0,0.25f,0),
       new Vector3(0.25f,0.25f,0),
       new Vector3(0.25f,0,0),
       new Vector3(0,0,0.25f),
       new Vector3(0,0.25f,0.25f),
       new Vector3(0.25f,0.25f,0.25f),
       new Vector3(0.25f,0,0.25f),
    };
  }

    public override Vector3 GetRotationOffset(BlockValue _blockValue)
    {
        // Rotation 12 moves the cube 0.125 along both x and z, and 13 does the same and also lifts
        // it 0.25. Any other rotation adds no offset.
        if (_blockValue.rotation == 12)
        {
            return new Vector3(0.125f, 0, 0.125f);
        }
        else if (_blockValue.rotation == 13)
        {
            return new Vector3(0.125f, 0.25f, 0.125f);
        }
        return Vector3.zero;
    }

    public override Vector3 GetPreviewPosition()
  {
    return new Vector3(0.4f,  0.2f,  0.5f);
  }
}
