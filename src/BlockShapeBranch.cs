/*
 * Draws a thin eight-sided prism that crosses the block at a tilt, textured with the block's side,
 * bottom and top UV rectangles. createVertices lays out two octagonal rings and their centres in
 * block space. renderFull hands them to rotateVertices together with the block value and adds
 * eight side quads and two triangle-fan caps to the mesh at meshIndex. GetRotation maps rotation
 * values 0-3 to a 45-degree tilt about Z followed by a quarter-turn step about Y, and Rotate
 * cycles through those four values.
 */
using UnityEngine;

public class BlockShapeBranch : BlockShapeRotatedAbstract
{
    /// <summary>
    /// s1 and s2 are where each short octagon edge starts and ends along its side; 0.45 and 0.55
    /// give edges 0.1 long, centred on 0.5.
    /// </summary>
    protected float s1 = 0.45f;
    protected float s2 = 0.55f;
    /// <summary>
    /// depth sets how far the ring's flat sides sit in from the block's faces: 0.3 puts them at 0.3
    /// and 0.7, so the ring spans 0.4 across.
    /// </summary>
    protected float depth = 0.3f;
    /// <summary>
    /// h extends the prism past the cell in Y: the rings sit at -0.45 and 1.45, a length of 1.9.
    /// </summary>
    protected float h = 0.45f;
    public BlockShapeBranch()
    {
        this.drawOuterFace = false;
        this.multiBlockDim = 0;
        this.drawInnerFace = false;
    }
    protected override void createVertices()
    {
        // Indices 0-7 are the bottom ring in order around the octagon, 8-15 the top ring, with
        // point i+8 directly above point i, and 16 and 17 are the bottom and top centres used as
        // fan hubs. With the defaults, vertex 0 is (0.45, -0.45, 0.3) and vertex 2 is (0.7, -0.45,
        // 0.45).
        this.vertices = new Vector3[]
        {
            new Vector3(0f + this.s1, -this.h, 0f + this.depth),
            new Vector3(0f + this.s2, -this.h, 0f + this.depth),
            new Vector3(1f - this.depth, -this.h, 0f + this.s1),
            new Vector3(1f - this.depth, -this.h, 0f + this.s2),
            new Vector3(0f + this.s2, -this.h, 1f - this.depth),
            new Vector3(0f + this.s1, -this.h, 1f - this.depth),
            new Vector3(0f + this.depth, -this.h, 0f + this.s2),
            new Vector3(0f + this.depth, -this.h, 0f + this.s1),
            new Vector3(0f + this.s1, 1f + this.h, 0f + this.depth),
            new Vector3(0f + this.s2, 1f + this.h, 0f + this.depth),
            new Vector3(1f - this.depth, 1f + this.h, 0f + this.s1),
            new Vector3(1f - this.depth, 1f + this.h, 0f + this.s2),
            new Vector3(0f + this.s2, 1f + this.h, 1f - this.depth),
            new Vector3(0f + this.s1, 1f + this.h, 1f - this.depth),
            new Vector3(0f + this.depth, 1f + this.h, 0f + this.s2),
            new Vector3(0f + this.depth, 1f + this.h, 0f + this.s1),
            new Vector3(0.5f, -this.h, 0.5f),
            new Vector3(0.5f, 1f + this.h, 0.5f)
        };
    }
    public override Quaternion GetRotation(BlockValue _blockValue)
    {
        // Rotation values above 3 match no case and keep the identity, so the prism stays
        // untilted.
        Quaternion result = Quaternion.identity;
        switch (_blockValue.rotation)
        {
        case 0:
            // Every case tilts 45 degrees about Z first; the Y turn of 90, 180 or 270 degrees is
            // applied after it, because the right operand of a quaternion product acts first.
            result = Quaternion.AngleAxis(45f, Vector3.forward);
            break;
        case 1:
            result = Quaternion.AngleAxis(90f, Vector3.up) * Quaternion.AngleAxis(45f, Vector3.forward);
            break;
        case 2:
            result = Quaternion.AngleAxis(180f, Vector3.up) * Quaternion.AngleAxis(45f, Vector3.forward);
            break;
        case 3:
            result = Quaternion.AngleAxis(270f, Vector3.up) * Quaternion.AngleAxis(45f, Vector3.forward);
            break;
        }
        return result;
    }
    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        // The caller's _vertices is not used; the geometry always comes from this shape's own
        // vertices, rotated with the block value and given _drawPos.
        Vector3[] array = this.rotateVertices(this.vertices, _drawPos, _blockValue);
        MeshBuilder meshDescription = _meshes[this.meshIndex];
        // One colour from the middle cell's light is used for every vertex of the prism.
        Color color = _lightingAround[LightingAround.Pos.Middle].ToColor();
        // Each of the four side rectangles covers two neighbouring side quads: the first maps to
        // the left half of the texture (uvZero to uvMidTop) and the second to the right half
        // (uvMidBot to uvOne), so one texture wraps across two faces.
        Rect uVRectTiling = this.block.GetUvRect(this.meshIndex, BlockFace.Sides, array, _blockValue);
        Rect uVRectTiling2 = this.block.GetUvRect(this.meshIndex, BlockFace.Beside, array, _blockValue);
        Rect uVRectTiling3 = this.block.GetUvRect(this.meshIndex, BlockFace.Fwd, array, _blockValue);
        Rect uVRectTiling4 = this.block.GetUvRect(this.meshIndex, BlockFace.Other, array, _blockValue);
        Rect damageUVRect = WorldAccess.MapDamageToUVRect(_blockValue);
        // Side quad i joins ring points i and i+1 with the top points above them; the last quad
        // wraps from 7 back to 0, using 15 and 8.
        meshDescription.AddSingleSidedQuad(array[0], BlockShape.uvZero, color, array[1], BlockShape.uvMidBot, color, array[9], BlockShape.uvMidTop, color, array[8], BlockShape.uvLeftTop, color, uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedQuad(array[1], BlockShape.uvMidBot, color, array[2], BlockShape.uvRightBot, color, array[10], BlockShape.uvOne, color, array[9], BlockShape.uvMidTop, color, uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedQuad(array[2], BlockShape.uvZero, color, array[3], BlockShape.uvMidBot, color, array[11], BlockShape.uvMidTop, color, array[10], BlockShape.uvLeftTop, color, uVRectTiling2, damageUVRect);
        meshDescription.AddSingleSidedQuad(array[3], BlockShape.uvMidBot, color, array[4], BlockShape.uvRightBot, color, array[12], BlockShape.uvOne, color, array[11], BlockShape.uvMidTop, color, uVRectTiling2, damageUVRect);
        meshDescription.AddSingleSidedQuad(array[4], BlockShape.uvZero, color, array[5], BlockShape.uvMidBot, color, array[13], BlockShape.uvMidTop, color, array[12], BlockShape.uvLeftTop, color, uVRectTiling3, damageUVRect);
        meshDescription.AddSingleSidedQuad(array[5], BlockShape.uvMidBot, color, array[6], BlockShape.uvRightBot, color, array[14], BlockShape.uvOne, color, array[13], BlockShape.uvMidTop, color, uVRectTiling3, damageUVRect);
        meshDescription.AddSingleSidedQuad(array[6], BlockShape.uvZero, color, array[7], BlockShape.uvMidBot, color, array[15], BlockShape.uvMidTop, color, array[14], BlockShape.uvLeftTop, color, uVRectTiling4, damageUVRect);
        meshDescription.AddSingleSidedQuad(array[7], BlockShape.uvMidBot, color, array[0], BlockShape.uvRightBot, color, array[8], BlockShape.uvOne, color, array[15], BlockShape.uvMidTop, color, uVRectTiling4, damageUVRect);
        // The bottom cap is a fan of eight triangles around centre 16. Its UVs put the ring points
        // on the edges of the unit square, e.g. vertex 2 at (1, s1) though it lies at x = 0.7, so
        // the cap texture is stretched outward.
        Rect uVRectTiling5 = this.block.GetUvRect(this.meshIndex, BlockFace.Bottom, array, _blockValue);
        // Bottom triangles list the ring in reverse (1 then 0) and top ones forward (8 then 9), so
        // the two caps wind opposite ways and face opposite directions.
        meshDescription.AddSingleSidedTriangle(array[1], new Vector2(this.s2, 0f), color, array[0], new Vector2(this.s1, 0f), color, array[16], BlockShape.uvMiddle, color, uVRectTiling5, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[2], new Vector2(1f, this.s1), color, array[1], new Vector2(this.s2, 0f), color, array[16], BlockShape.uvMiddle, color, uVRectTiling5, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[3], new Vector2(1f, this.s2), color, array[2], new Vector2(1f, this.s1), color, array[16], BlockShape.uvMiddle, color, uVRectTiling5, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[4], new Vector2(this.s2, 1f), color, array[3], new Vector2(1f, this.s2), color, array[16], BlockShape.uvMiddle, color, uVRectTiling5, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[5], new Vector2(this.s1, 1f), color, array[4], new Vector2(this.s2, 1f), color, array[16], BlockShape.uvMiddle, color, uVRectTiling5, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[6], new Vector2(0f, this.s2), color, array[5], new Vector2(this.s1, 1f), color, array[16], BlockShape.uvMiddle, color, uVRectTiling5, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[7], new Vector2(0f, this.s1), color, array[6], new Vector2(0f, this.s2), color, array[16], BlockShape.uvMiddle, color, uVRectTiling5, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[0], new Vector2(this.s1, 0f), color, array[7], new Vector2(0f, this.s1), color, array[16], BlockShape.uvMiddle, color, uVRectTiling5, damageUVRect);
        // The top cap fans around centre 17 with the same UV layout as the bottom.
        Rect uVRectTiling6 = this.block.GetUvRect(this.meshIndex, BlockFace.Top, array, _blockValue);
        meshDescription.AddSingleSidedTriangle(array[8], new Vector2(this.s1, 0f), color, array[9], new Vector2(this.s2, 0f), color, array[17], BlockShape.uvMiddle, color, uVRectTiling6, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[9], new Vector2(this.s2, 0f), color, array[10], new Vector2(1f, this.s1), color, array[17], BlockShape.uvMiddle, color, uVRectTiling6, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[10], new Vector2(1f, this.s1), color, array[11], new Vector2(1f, this.s2), color, array[17], BlockShape.uvMiddle, color, uVRectTiling6, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[11], new Vector2(1f, this.s2), color, array[12], new Vector2(this.s2, 1f), color, array[17], BlockShape.uvMiddle, color, uVRectTiling6, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[12], new Vector2(this.s2, 1f), color, array[13], new Vector2(this.s1, 1f), color, array[17], BlockShape.uvMiddle, color, uVRectTiling6, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[13], new Vector2(this.s1, 1f), color, array[14], new Vector2(0f, this.s2), color, array[17], BlockShape.uvMiddle, color, uVRectTiling6, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[14], new Vector2(0f, this.s2), color, array[15], new Vector2(0f, this.s1), color, array[17], BlockShape.uvMiddle, color, uVRectTiling6, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[15], new Vector2(0f, this.s1), color, array[8], new Vector2(this.s1, 0f), color, array[17], BlockShape.uvMiddle, color, uVRectTiling6, damageUVRect);
    }
    /// <summary>
    /// Steps one quarter turn and wraps 3 back to 0; any value above 3, including 255, which
    /// overflows to 0, also ends at 0.
    /// </summary>
    public override byte Rotate(byte _rotation)
    {
        _rotation += 1;
        if (_rotation > 3)
        {
            _rotation = 0;
        }
        return _rotation;
    }
}
