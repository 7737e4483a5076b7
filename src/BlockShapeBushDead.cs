/*
 * Draws two crossing planes that reach well outside the cell, turned according to the block's
 * rotation value. createVertices places two matching rectangles at Z = -0.5 and Z = 1.5, and
 * renderFull rotates them with rotateVertices and adds each diagonal plane in both vertex orders.
 * GetRotation, Rotate and RotateY share one numbering: 0 and 5 give no rotation, 1-4 add quarter
 * turns about Y and 6-9 diagonal turns, each after a 270-degree turn about Z.
 */
using UnityEngine;

public class BlockShapeBushDead : BlockShapeBillboardRotatedAbstract
{
    private const float widthLeftBot = 0.9f;
    private const float depthBack = 0.2f;
    public BlockShapeBushDead()
    {
    }
    protected override void createVertices()
    {
        // Points 0-3 form a rectangle at Z = -0.5 and 4-7 its copy at Z = 1.5, spanning X -0.2 to
        // 1.2 and Y about -0.9 to 1.9. The drawn planes join opposite corners, e.g. 0 at X -0.2
        // with 7 at X 1.2, so they run diagonally through the cell.
        this.vertices = new Vector3[]
        {
            new Vector3(-0.2f, -0.9f, -0.5f),
            new Vector3(-0.2f, 1.9f, -0.5f),
            new Vector3(1.2f, 1.91f, -0.5f),
            new Vector3(1.2f, -0.89f, -0.5f),
            new Vector3(-0.2f, -0.9f, 1.5f),
            new Vector3(-0.2f, 1.9f, 1.5f),
            new Vector3(1.2f, 1.91f, 1.5f),
            new Vector3(1.2f, -0.89f, 1.5f)
        };
    }
    public override Quaternion GetRotation(BlockValue _blockValue)
    {
        // Values 0, 5 and anything above 9 match no case and keep the identity.
        Quaternion result = Quaternion.identity;
        switch (_blockValue.rotation)
        {
        case 1:
            // Each case applies the 270-degree turn about Z first, then the Y turn: 180, 270 and
            // 90 degrees for 2, 3 and 4, and 135, 45, 315 and 225 for 6 to 9.
            result = Quaternion.AngleAxis(270f, Vector3.forward);
            break;
        case 2:
            result = Quaternion.AngleAxis(180f, Vector3.up) * Quaternion.AngleAxis(270f, Vector3.forward);
            break;
        case 3:
            result = Quaternion.AngleAxis(270f, Vector3.up) * Quaternion.AngleAxis(270f, Vector3.forward);
            break;
        case 4:
            result = Quaternion.AngleAxis(90f, Vector3.up) * Quaternion.AngleAxis(270f, Vector3.forward);
            break;
        case 6:
            result = Quaternion.AngleAxis(135f, Vector3.up) * Quaternion.AngleAxis(270f, Vector3.forward);
            break;
        case 7:
            result = Quaternion.AngleAxis(45f, Vector3.up) * Quaternion.AngleAxis(270f, Vector3.forward);
            break;
        case 8:
            result = Quaternion.AngleAxis(315f, Vector3.up) * Quaternion.AngleAxis(270f, Vector3.forward);
            break;
        case 9:
            result = Quaternion.AngleAxis(225f, Vector3.up) * Quaternion.AngleAxis(270f, Vector3.forward);
            break;
        }
        return result;
    }
    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        byte sun = _lightingAround[LightingAround.Pos.Middle].sun;
        byte block = _lightingAround[LightingAround.Pos.Middle].block;
        // The passed _vertices is not used; the shape comes from its own vertices, rotated with
        // the block value.
        Vector3[] array = this.rotateVertices(this.vertices, _drawPos, _blockValue);
        MeshBuilder meshDescription = _meshes[this.meshIndex];
        // Each plane is added twice in reversed vertex order so both sides are built; all four
        // calls use the middle cell's light and BlockFace.Bottom.
        meshDescription.AddDoubleSidedTriangle(array[7], array[0], array[1], array[6], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[0], array[7], array[6], array[1], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[3], array[4], array[5], array[2], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[4], array[3], array[2], array[5], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
    }
    public override byte Rotate(byte _rotation)
    {
        // Cycles 1 to 9 and wraps to 1, so for inputs 0 to 9 the value 0 is left and never
        // returned; 5 stays in the cycle and gives no rotation.
        _rotation += 1;
        if (_rotation > 9)
        {
            _rotation = 1;
        }
        return _rotation;
    }
    /// <summary>
    /// Turning left steps the quarter turns 1→3→2→4→1, Y angles 0, 270, 180, 90, and turning right
    /// runs the other way; the diagonals 6→7→8→9→6 likewise drop 90 degrees per left step. Other
    /// values, such as 0 or 5, come back unchanged.
    /// </summary>
    public override BlockValue RotateY(bool _bLeft, BlockValue _blockValue)
    {
        byte rotation = _blockValue.rotation;
        switch (rotation)
        {
        case 1:
            rotation = (byte)(_bLeft ? 3 : 4);
            break;
        case 2:
            rotation = (byte)(_bLeft ? 4 : 3);
            break;
        case 3:
            rotation = (byte)(_bLeft ? 2 : 1);
            break;
        case 4:
            rotation = (byte)(_bLeft ? 1 : 2);
            break;
        default:
            switch (rotation)
            {
            case 6:
                rotation = (byte)(_bLeft ? 7 : 9);
                break;
            case 7:
                rotation = (byte)(_bLeft ? 8 : 6);
                break;
            case 8:
                rotation = (byte)(_bLeft ? 9 : 7);
                break;
            case 9:
                rotation = (byte)(_bLeft ? 6 : 8);
                break;
            }
            break;
        }
        _blockValue.rotation = rotation;
        return _blockValue;
    }
    public override float GetStepHeight(BlockValue blockDef, BlockFace crossingFace)
    {
        return 0f;
    }
}
