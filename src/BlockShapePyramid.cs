/*
 * Builds a square-based pyramid with four base corners on the block floor and its apex at the
 * block's centre (0.5, 0.5, 0.5). renderFull turns those five points to the block's orientation
 * with rotateVertices. It then emits four triangular sides and one bottom quad into the mesh
 * builder at meshIndex. GetRotation maps a rotation value to an orientation, and Rotate steps a
 * value through the groups that GetRotation recognises.
 */
using UnityEngine;

public class BlockShapePyramid : BlockShapeRotatedAbstract
{
  public BlockShapePyramid()
  {
    drawOuterFace = false;
    drawInnerFace = false;
    bRotatedTexturing = 0;
  }

  protected override void createVertices()
  {
    // Index 1 is the apex. Indices 0, 2, 3 and 4 are the base corners that renderFull pairs up
    // into sides.
    vertices = new Vector3[5]
    {
new Vector3(0, 0, 0),
new Vector3(0.5f, 0.5f, 0.5f),
new Vector3(1, 0, 0),
new Vector3(0, 0, 1),
new Vector3(1, 0, 1),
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
                break;
            case 4:
                // Rotations 4 to 7 tip the pyramid 90 degrees about x. Values 5, 6 and 7 then turn
                // that tipped shape 90, 180 and 270 degrees about y; in each product the
                // right-hand factor is applied first.
                rot = Quaternion.AngleAxis(90, Vector3.right);
                break;
            case 5:
                rot = Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(90, Vector3.right);
                break;
            case 6:
                rot = Quaternion.AngleAxis(180, Vector3.up) * Quaternion.AngleAxis(90, Vector3.right);
                break;
            case 7:
                rot = Quaternion.AngleAxis(270, Vector3.up) * Quaternion.AngleAxis(90, Vector3.right);
                break;
            case 8:
            case 9:
            case 10:
            case 11:
                // All four values from 8 to 11 give the same 180-degree turn about z, which flips
                // the pyramid upside down.
                rot = Quaternion.AngleAxis(180, Vector3.forward);
                break;
          default:
            break;
        }

        return rot;
    }

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
  {
    // Every face uses the middle cell's sun and block light, so the sides are not shaded
    // separately from each other.
    byte sun = _lightingAround[LightingAround.Pos.Middle].sun;
    byte block = _lightingAround[LightingAround.Pos.Middle].block;

    Vector3[] vert = rotateVertices(vertices, _drawPos, _blockValue);

    MeshBuilder md = _meshes[meshIndex];

    md.AddTriangle(vert[0], vert[2], vert[1], _blockValue, MeshBuilder.normalSouth, BlockFace.South, sun, block);
    md.AddTriangle(vert[2], vert[4], vert[1], _blockValue, MeshBuilder.normalEast, BlockFace.East, sun, block);
    md.AddTriangle(vert[4], vert[3], vert[1], _blockValue, MeshBuilder.normalNorth, BlockFace.North, sun, block);
    md.AddTriangle(vert[0], vert[1], vert[3], _blockValue, MeshBuilder.normalWest, BlockFace.West, sun, block);

    md.AddQuad(vert[0], vert[3], vert[4], vert[2], _blockValue, MeshBuilder.normalBottom, BlockFace.Bottom, sun, block, meshIndex);
  }

    public override byte Rotate(byte _rotation)
    {
        // Values 0 to 3 jump to 4, and 4 to 7 advance by one, so 7 becomes 8. Values 8 to 11 wrap
        // to 0, and values above 11 come back unchanged. Example sequence: 2, 4, 5, 6, 7, 8, 0.
        if (_rotation <= 3)
        {
            _rotation = 4;
        }
        else if (_rotation <= 7)
        {
            _rotation++;
        }
        else if (_rotation <= 11)
        {
            _rotation = 0;
        }

        return _rotation;
    }

    public override bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace)
    {
        return true;
    }
}
