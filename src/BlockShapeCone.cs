/*
 * Draws an eight-sided pyramid on an octagonal base fitted inside the block's corners. renderFull
 * turns the optional corner offsets into absolute corners, draws the eight sloped sides through
 * renderInnerDecorations and then the base through renderFace using four of those corners. Both
 * octagons come from cutting each corner of a four-sided ring at a quarter of every edge's length.
 * isRenderFace only ever lets the bottom face through, and getFacesDrawnFullBitfield marks no face
 * as fully drawn.
 */
using UnityEngine;

public class BlockShapeCone : BlockShape
{
    private const float scale1 = 0.25f;
    private const float scale2 = 0.75f;
    private const float f = 1f;
    public BlockShapeCone()
    {
        this.drawOuterFace = false;
        this.multiBlockDim = 0;
    }
    /// <summary>
    /// Only the bottom face can be drawn, and only when the neighbour's shape has drawOuterFace
    /// cleared and is not this very shape object.
    /// </summary>
    public override bool isRenderFace(BlockValue _blockValue, BlockFace _face, BlockValue _adjBlockValue)
    {
        if (_face == BlockFace.Bottom)
        {
            if (Block.Blocks[_adjBlockValue.type].Shape.drawOuterFace)
            {
                return false;
            }
            if (Block.Blocks[_adjBlockValue.type].Shape == this)
            {
                return false;
            }
            return true;
        }
        return false;
    }
    public override int getFacesDrawnFullBitfield(BlockValue _blockValue)
    {
        return 0;
    }
    public override void renderFace(BlockValue _blockValue, Vector3 _worldPos, BlockFace _face, Vector3[] _v, Color[] _c, MeshBuilder[] _meshes, bool _bWaterLevelReached)
    {
        // Cuts the quad into an octagon: each edge gives points at 0.25 and 0.75 of its length,
        // e.g. an edge from (0,0,0) to (1,0,0) yields (0.25,0,0) and (0.75,0,0). Point 8, the
        // midpoint of the diagonal from _v[0] to _v[2], is the fan hub.
        Vector3[] array = new Vector3[]
        {
            _v[0] + (_v[1] - _v[0]) * 0.25f,
            _v[0] + (_v[1] - _v[0]) * 0.75f,
            _v[1] + (_v[2] - _v[1]) * 0.25f,
            _v[1] + (_v[2] - _v[1]) * 0.75f,
            _v[2] + (_v[3] - _v[2]) * 0.25f,
            _v[2] + (_v[3] - _v[2]) * 0.75f,
            _v[3] + (_v[0] - _v[3]) * 0.25f,
            _v[3] + (_v[0] - _v[3]) * 0.75f,
            _v[0] + (_v[2] - _v[0]) * 0.5f
        };
        // Each octagon point takes the average colour of its edge's two corners, and the hub takes
        // the average of corners 0 and 2.
        Color[] array2 = new Color[]
        {
            (_c[0] + _c[1]) / 2f,
            (_c[0] + _c[1]) / 2f,
            (_c[1] + _c[2]) / 2f,
            (_c[1] + _c[2]) / 2f,
            (_c[2] + _c[3]) / 2f,
            (_c[2] + _c[3]) / 2f,
            (_c[3] + _c[0]) / 2f,
            (_c[3] + _c[0]) / 2f,
            (_c[0] + _c[2]) / 2f
        };
        MeshBuilder meshDescription = _meshes[this.meshIndex];
        Rect uVRectTiling = this.block.GetUvRect(this.meshIndex, _face, _v, _blockValue);
        Rect damageUVRect = WorldAccess.MapDamageToUVRect(_blockValue);
        // Eight triangles fan from point 8, with UVs at the same quarter marks as the cuts so the
        // texture is trimmed to match.
        meshDescription.AddSingleSidedTriangle(array[0], new Vector2(0.25f, 0f), array2[0], array[1], new Vector2(0.75f, 0f), array2[1], array[8], BlockShape.uvMiddle, array2[0], uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[1], new Vector2(0.75f, 0f), array2[1], array[2], new Vector2(1f, 0.25f), array2[2], array[8], BlockShape.uvMiddle, array2[8], uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[2], new Vector2(1f, 0.25f), array2[2], array[3], new Vector2(1f, 0.75f), array2[3], array[8], BlockShape.uvMiddle, array2[8], uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[3], new Vector2(1f, 0.75f), array2[3], array[4], new Vector2(0.75f, 1f), array2[4], array[8], BlockShape.uvMiddle, array2[8], uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[4], new Vector2(0.75f, 1f), array2[4], array[5], new Vector2(0.25f, 1f), array2[5], array[8], BlockShape.uvMiddle, array2[8], uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[5], new Vector2(0.25f, 1f), array2[5], array[6], new Vector2(0f, 0.75f), array2[6], array[8], BlockShape.uvMiddle, array2[8], uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[6], new Vector2(0f, 0.75f), array2[6], array[7], new Vector2(0f, 0.25f), array2[7], array[8], BlockShape.uvMiddle, array2[8], uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[7], new Vector2(0f, 0.25f), array2[7], array[0], new Vector2(0.25f, 0f), array2[0], array[8], BlockShape.uvMiddle, array2[8], uVRectTiling, damageUVRect);
    }
    public override bool isRenderInnerDecoration()
    {
        return true;
    }
    public override void renderInnerDecorations(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _v, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        MeshBuilder meshDescription = _meshes[this.meshIndex];
        // The base octagon is cut from the corner ring 0, 3, 7, 4 by the same quarter-edge rule;
        // the apex sits at the X and Z midway between corners 1 and 6, one unit higher than corner
        // 1.
        Vector3[] array = new Vector3[]
        {
            new Vector3(_v[0].x + (_v[3].x - _v[0].x) * 0.25f, _v[0].y + (_v[3].y - _v[0].y) * 0.25f, _v[0].z + (_v[3].z - _v[0].z) * 0.25f),
            new Vector3(_v[0].x + (_v[3].x - _v[0].x) * 0.75f, _v[0].y + (_v[3].y - _v[0].y) * 0.75f, _v[0].z + (_v[3].z - _v[0].z) * 0.75f),
            new Vector3(_v[3].x + (_v[7].x - _v[3].x) * 0.25f, _v[3].y + (_v[7].y - _v[3].y) * 0.25f, _v[3].z + (_v[7].z - _v[3].z) * 0.25f),
            new Vector3(_v[3].x + (_v[7].x - _v[3].x) * 0.75f, _v[3].y + (_v[7].y - _v[3].y) * 0.75f, _v[3].z + (_v[7].z - _v[3].z) * 0.75f),
            new Vector3(_v[7].x + (_v[4].x - _v[7].x) * 0.25f, _v[7].y + (_v[4].y - _v[7].y) * 0.25f, _v[7].z + (_v[4].z - _v[7].z) * 0.25f),
            new Vector3(_v[7].x + (_v[4].x - _v[7].x) * 0.75f, _v[7].y + (_v[4].y - _v[7].y) * 0.75f, _v[7].z + (_v[4].z - _v[7].z) * 0.75f),
            new Vector3(_v[4].x + (_v[0].x - _v[4].x) * 0.25f, _v[4].y + (_v[0].y - _v[4].y) * 0.25f, _v[4].z + (_v[0].z - _v[4].z) * 0.25f),
            new Vector3(_v[4].x + (_v[0].x - _v[4].x) * 0.75f, _v[4].y + (_v[0].y - _v[4].y) * 0.75f, _v[4].z + (_v[0].z - _v[4].z) * 0.75f),
            new Vector3(_v[1].x + (_v[6].x - _v[1].x) * 0.5f, _v[1].y + 1f, _v[1].z + (_v[6].z - _v[1].z) * 0.5f)
        };
        Color color = _lightingAround[LightingAround.Pos.Middle].ToColor();
        // Sides, Beside, Fwd and Other each texture two neighbouring sloped triangles, the pair
        // split at the middle of the texture's bottom edge.
        Rect uVRectTiling = this.block.GetUvRect(this.meshIndex, BlockFace.Sides, _v, _blockValue);
        Rect uVRectTiling2 = this.block.GetUvRect(this.meshIndex, BlockFace.Beside, _v, _blockValue);
        Rect uVRectTiling3 = this.block.GetUvRect(this.meshIndex, BlockFace.Fwd, _v, _blockValue);
        Rect uVRectTiling4 = this.block.GetUvRect(this.meshIndex, BlockFace.Other, _v, _blockValue);
        Rect damageUVRect = WorldAccess.MapDamageToUVRect(_blockValue);
        // Each triangle joins two adjacent octagon points to the apex at index 8.
        meshDescription.AddSingleSidedTriangle(array[0], BlockShape.uvZero, color, array[1], BlockShape.uvMidBot, color, array[8], BlockShape.uvLeftTop, color, uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[1], BlockShape.uvMidBot, color, array[2], BlockShape.uvRightBot, color, array[8], BlockShape.uvOne, color, uVRectTiling, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[2], BlockShape.uvZero, color, array[3], BlockShape.uvMidBot, color, array[8], BlockShape.uvMidTop, color, uVRectTiling2, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[3], BlockShape.uvMidBot, color, array[4], BlockShape.uvRightBot, color, array[8], BlockShape.uvOne, color, uVRectTiling2, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[4], BlockShape.uvZero, color, array[5], BlockShape.uvMidBot, color, array[8], BlockShape.uvMidTop, color, uVRectTiling3, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[5], BlockShape.uvMidBot, color, array[6], BlockShape.uvRightBot, color, array[8], BlockShape.uvOne, color, uVRectTiling3, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[6], BlockShape.uvZero, color, array[7], BlockShape.uvMidBot, color, array[8], BlockShape.uvMidTop, color, uVRectTiling4, damageUVRect);
        meshDescription.AddSingleSidedTriangle(array[7], BlockShape.uvMidBot, color, array[0], BlockShape.uvRightBot, color, array[8], BlockShape.uvOne, color, uVRectTiling4, damageUVRect);
    }
    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        // Incoming _vertices are treated as offsets: each gets its cube corner and _drawPos added
        // in place, which changes the caller's array, and the loop reads BlockShapeCube.Cube at
        // every index of _vertices. With no array, eight corners are built straight from the cube
        // at _drawPos.
        if (_vertices != null)
        {
            for (int i = 0; i < _vertices.Length; i++)
            {
                _vertices[i] += BlockShapeCube.Cube[i] + _drawPos;
            }
        }
        else
        {
            _vertices = new Vector3[8];
            for (int j = 0; j < _vertices.Length; j++)
            {
                _vertices[j] = BlockShapeCube.Cube[j] + _drawPos;
            }
        }
        // The base uses the middle cell's light as one colour for all four corners.
        Color color = _lightingAround[LightingAround.Pos.Middle].ToColor();
        // Sides are drawn before the base; both read the absolute corners just built.
        this.renderInnerDecorations(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
        // Corners 3, 0, 4, 7 form the same ring the sides use, traversed in the opposite
        // direction, and renderFace cuts its octagon from them.
        this.renderFace(_blockValue, _drawPos, BlockFace.Bottom, new Vector3[]
        {
            _vertices[3],
            _vertices[0],
            _vertices[4],
            _vertices[7]
        }, new Color[]
        {
            color,
            color,
            color,
            color
        }, _meshes, false);
    }
}
