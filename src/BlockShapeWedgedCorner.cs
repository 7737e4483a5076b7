/*
 * Builds a corner wedge from four unit-cube corners and draws it as four triangles, one per face.
 * GetRotation maps the eight rotation values to quaternions: 0 to 3 turn about the up axis in 90°
 * steps, and 4 to 7 first tip the shape 90° about the right axis and then apply the same turn
 * about up. Rotate steps through those eight values and wraps around. renderFull passes the block
 * value to rotateVertices before adding triangles to the shape's mesh, and IsMovementBlocked
 * returns false for every face.
 */
using UnityEngine;

public class BlockShapeWedgedCorner : BlockShapeRotatedAbstract
{
    public BlockShapeWedgedCorner()
    {
        this.drawOuterFace = false;
        this.drawInnerFace = false;
        this.defaultRotation = 0;
    }

    protected override void createVertices()
    {
        // The points are the origin and the corners one unit along y, x and z; renderFull refers
        // to them by these indices.
        this.vertices = new Vector3[]
        {
            new Vector3(0f, 0f, 0f),
            new Vector3(0f, 1f, 0f),
            new Vector3(1f, 0f, 0f),
            new Vector3(0f, 0f, 1f)
        };
    }

    public override Quaternion GetRotation(BlockValue _blockValue)
    {
        Quaternion result = Quaternion.identity;
        // Values above 7 match no case and keep the identity rotation.
        switch (_blockValue.rotation)
        {
        case 0:
            break;
        case 1:
            result = Quaternion.AngleAxis(90f, Vector3.up);
            break;
        case 2:
            result = Quaternion.AngleAxis(180f, Vector3.up);
            break;
        case 3:
            result = Quaternion.AngleAxis(270f, Vector3.up);
            break;
        case 4:
            result = Quaternion.AngleAxis(90f, Vector3.right);
            break;
        case 5:
            result = Quaternion.AngleAxis(90f, Vector3.up) * Quaternion.AngleAxis(90f, Vector3.right);
            break;
        case 6:
            result = Quaternion.AngleAxis(180f, Vector3.up) * Quaternion.AngleAxis(90f, Vector3.right);
            break;
        case 7:
            result = Quaternion.AngleAxis(270f, Vector3.up) * Quaternion.AngleAxis(90f, Vector3.right);
            break;
        }
        return result;
    }

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        // Light is sampled only at the middle position, so all four triangles share one sun and
        // block light value.
        byte sunValue = _lightingAround[LightingAround.Pos.Middle].sun;
        byte blockValue = _lightingAround[LightingAround.Pos.Middle].block;
        Vector3[] vertices = this.rotateVertices(this.vertices, _drawPos, _blockValue);
        MeshBuilder md = _meshes[this.meshIndex];
        // Before rotation, 0,2,1 lies on the z=0 plane, 3,0,1 on x=0 and 0,3,2 on y=0, while 2,3,1
        // is the sloped face labelled Top.
        md.AddTriangle(vertices[0], vertices[2], vertices[1], _blockValue, MeshBuilder.UvWithoutFlip, BlockFace.South, sunValue, blockValue);
        md.AddTriangle(vertices[3], vertices[0], vertices[1], _blockValue, MeshBuilder.UvForwardIsRight, BlockFace.West, sunValue, blockValue);
        md.AddTriangle(vertices[2], vertices[3], vertices[1], _blockValue, MeshBuilder.UvRotate90CCW, BlockFace.Top, sunValue, blockValue);
        md.AddTriangle(vertices[0], vertices[3], vertices[2], _blockValue, MeshBuilder.UvRotate90, BlockFace.Bottom, sunValue, blockValue);
    }

    public override byte Rotate(byte _rotation)
    {
        // Example: 3 gives 4, moving from the last turn about up to the first tipped rotation; 7
        // gives 8, which wraps to 0.
        _rotation += 1;
        if (_rotation > 7)
        {
            _rotation = 0;
        }
        return _rotation;
    }

    public override bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace)
    {
        return false;
    }
}
