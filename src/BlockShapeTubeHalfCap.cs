/*
 * Draws a small tapering octagonal tube inside the block cell. renderInnerDecorations builds the
 * walls and renderFace builds the flat octagon caps. renderFull links them: it fills the cube
 * corner vertices, takes one light colour from the middle lighting sample, draws the walls, then
 * calls renderFace for Bottom and Top with positions shifted one unit, a shift that renderFace
 * undoes. The five cap fields are shared by every method, so the lowest and highest wall rings
 * keep the same corners as the two caps.
 */
using UnityEngine;
public class BlockShapeTubeHalfCap : BlockShape {
    /// <summary>
    /// Lower along-edge offset for the base and middle rings. With cap1 it marks a flat side from
    /// 0.415 to 0.585, 0.17 long and centred on 0.5. The cap triangles also reuse it as a texture
    /// coordinate.
    /// </summary>
    private float cap0;

    /// <summary>
    /// Upper partner of cap0. The two sum to 1, which keeps each flat side centred in the cell.
    /// </summary>
    private float cap1;

    /// <summary>
    /// Upper along-edge offset of the top ring and top cap. Paired with cap3 (0.46), it makes that
    /// ring's flat sides only 0.08 long, narrower than the base.
    /// </summary>
    private float cap2;

    /// <summary>
    /// Lower partner of cap2. They also sum to 1, so the top ring's sides stay centred.
    /// </summary>
    private float cap3;

    /// <summary>
    /// Inset of each ring's flat sides from the cell edge: 0.3 at the base, times 1.2 = 0.36 for
    /// the middle ring, and times 1.3 = 0.39 for the top ring and top cap, which is what tapers the
    /// tube.
    /// </summary>
    private float cap4;

    public BlockShapeTubeHalfCap() {
        // With drawOuterFace false, a neighbour of this same shape never passes the first test in
        // isRenderFace, which is why that method also compares shape instances.
        drawOuterFace = false;
        rotateType = 0;
        cap0 = 0.415f;
        cap1 = 0.585f;
        cap3 = 0.46f;
        cap2 = 0.54f;
        cap4 = 0.3f;
        // Bounds of 0.3 to 0.7 across match the base ring, whose flat sides sit at cap4 = 0.3 and
        // 1 − cap4 = 0.7. The 0.75 height clears the top cap at 0.6 and its raised centre at 0.64.
        boundsArr[0] = BoundsUtil.BoundsForMinMax(0.3f, 0f, 0.3f, 0.7f, 0.75f, 0.7f);
    }

    public override bool isRenderFace(BlockValue _blockValue, BlockFace _face, BlockValue _adjBlockValue) {
        // Only the bottom cap can be culled; the top cap sits at 0.6, below the block top, and is
        // always drawn. The bottom cap is hidden when the neighbour draws an outer face, or
        // when it is another block of this same shape instance.
        if (_face == BlockFace.Top) {
            return true;
        }
        if (_face == BlockFace.Bottom) {
            if (Block.Blocks[_adjBlockValue.type].Shape.drawOuterFace) {
                return false;
            }
            // The cast to object makes this a reference comparison, so any neighbour across the
            // bottom face that uses this very shape instance hides the cap.
            if ((object)Block.Blocks[_adjBlockValue.type].Shape == (object)this) {
                return false;
            }
            return true;
        }
        // Side faces never go through renderFace; the tube walls come from renderInnerDecorations.
        return false;
    }

    /// <summary>
    /// Zero sets no face bit, since the shape's footprint spans only 0.3 to 0.7 and covers no cube
    /// face completely.
    /// </summary>
    public override int getFacesDrawnFullBitfield(BlockValue _blockValue) {
        return 0;
    }

    /// <summary>
    /// Draws one octagonal cap as a fan of eight triangles around a centre vertex: the base octagon
    /// for Bottom, the smaller top octagon for any other face. renderFull passes a position shifted
    /// by −1 for Bottom and +1 for Top. Bottom adds 1 back to land at y + 0, and Top subtracts 0.4
    /// to land at y + 0.6, the heights of the lowest and highest wall rings.
    /// </summary>
    public override void renderFace(BlockValue _blockValue, Vector3 _drawPos, BlockFace _face, Vector3[] _v, Color[] _c, MeshBuilder[] _meshes, bool _bWaterLevelReached) {
        Vector3[] array = null;
        if (_face == BlockFace.Bottom) {
            _drawPos += Vector3.up;

            // Same corners as wall ring 0, but listed in the opposite rotation to the top cap's
            // corners, so the same triangle indices below wind the other way.
            array = new Vector3[] {
                new Vector3(_drawPos.x + cap4, _drawPos.y, _drawPos.z + cap0),
                new Vector3(_drawPos.x + cap4, _drawPos.y, _drawPos.z + cap1),
                new Vector3(_drawPos.x + cap0, _drawPos.y, _drawPos.z + 1f - cap4),
                new Vector3(_drawPos.x + cap1, _drawPos.y, _drawPos.z + 1f - cap4),
                new Vector3(_drawPos.x + 1f - cap4, _drawPos.y, _drawPos.z + cap1),
                new Vector3(_drawPos.x + 1f - cap4, _drawPos.y, _drawPos.z + cap0),
                new Vector3(_drawPos.x + cap1, _drawPos.y, _drawPos.z + cap4),
                new Vector3(_drawPos.x + cap0, _drawPos.y, _drawPos.z + cap4),
                new Vector3(_drawPos.x + 0.5f, _drawPos.y, _drawPos.z + 0.5f)
            };
        } else {
            _drawPos -= new Vector3(0f, 0.4f, 0f);
            // Same corners as wall ring 2 (inset 0.39, sides from 0.46 to 0.54). The centre is
            // raised 0.04, so the cap is a shallow point rather than a flat lid.
            array = new Vector3[] {
                new Vector3(_drawPos.x + cap3, _drawPos.y, _drawPos.z + cap4 * 1.3f),
                new Vector3(_drawPos.x + cap2, _drawPos.y, _drawPos.z + cap4 * 1.3f),
                new Vector3(_drawPos.x + 1f - cap4 * 1.3f, _drawPos.y, _drawPos.z + cap3),
                new Vector3(_drawPos.x + 1f - cap4 * 1.3f, _drawPos.y, _drawPos.z + cap2),
                new Vector3(_drawPos.x + cap2, _drawPos.y, _drawPos.z + 1f - cap4 * 1.3f),
                new Vector3(_drawPos.x + cap3, _drawPos.y, _drawPos.z + 1f - cap4 * 1.3f),
                new Vector3(_drawPos.x + cap4 * 1.3f, _drawPos.y, _drawPos.z + cap2),
                new Vector3(_drawPos.x + cap4 * 1.3f, _drawPos.y, _drawPos.z + cap3),
                new Vector3(_drawPos.x + 0.5f, _drawPos.y + 0.04f, _drawPos.z + 0.5f)
            };
        }
        // Both corners on one octagon side take the average of two neighbouring input colours, and
        // the centre averages _c[0] and _c[2], so _c needs at least four entries. With the four
        // equal colours from renderFull, every vertex gets that colour.
        var array2 = new Color[] {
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
        var meshDescription = _meshes[meshIndex];
        var textureAtlasSize = block.GetUvRect(meshIndex, _face, _v, _blockValue);
        var rectTexDamageMap = WorldAccess.MapDamageToUVRect(_blockValue);
        // Each triangle runs from one corner to the next and then to the centre array[8], and the
        // last wraps from array[7] to array[0]. Texture coordinates reuse cap0 and cap1 around the
        // edge of the 0–1 square; for example, array[0] maps to (0.415, 0).
        meshDescription.AddTriangle(array[0], new Vector2(cap0, 0), array2[0], array[1], new Vector2(cap1, 0), array2[1], array[8], BlockShape.uvMiddle, array2[8], textureAtlasSize, rectTexDamageMap);
        meshDescription.AddTriangle(array[1], new Vector2(cap1, 0), array2[1], array[2], new Vector2(1, cap0), array2[2], array[8], BlockShape.uvMiddle, array2[8], textureAtlasSize, rectTexDamageMap);
        meshDescription.AddTriangle(array[2], new Vector2(1, cap0), array2[2], array[3], new Vector2(1, cap1), array2[3], array[8], BlockShape.uvMiddle, array2[8], textureAtlasSize, rectTexDamageMap);
        meshDescription.AddTriangle(array[3], new Vector2(1, cap1), array2[3], array[4], new Vector2(cap1, 1), array2[4], array[8], BlockShape.uvMiddle, array2[8], textureAtlasSize, rectTexDamageMap);
        meshDescription.AddTriangle(array[4], new Vector2(cap1, 1), array2[4], array[5], new Vector2(cap0, 1), array2[5], array[8], BlockShape.uvMiddle, array2[8], textureAtlasSize, rectTexDamageMap);
        meshDescription.AddTriangle(array[5], new Vector2(cap0, 1), array2[5], array[6], new Vector2(0, cap1), array2[6], array[8], BlockShape.uvMiddle, array2[8], textureAtlasSize, rectTexDamageMap);
        meshDescription.AddTriangle(array[6], new Vector2(0, cap1), array2[6], array[7], new Vector2(0, cap0), array2[7], array[8], BlockShape.uvMiddle, array2[8], textureAtlasSize, rectTexDamageMap);
        meshDescription.AddTriangle(array[7], new Vector2(0, cap0), array2[7], array[0], new Vector2(cap0, 0), array2[0], array[8], BlockShape.uvMiddle, array2[8], textureAtlasSize, rectTexDamageMap);
    }

    /// <summary>
    /// Returning true reports that this shape has inner decoration geometry, which here is the
    /// whole tube wall.
    /// </summary>
    public override bool isRenderInnerDecoration() {
        return true;
    }

    /// <summary>
    /// Builds the wall from three stacked octagon rings of eight corners and joins each pair of
    /// rings with eight quad panels.
    /// </summary>
    public override void renderInnerDecorations(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _v, LightingAround _lightingAround, MeshBuilder[] _meshes) {
        var meshDescription = _meshes[meshIndex];
        // Ring 0 (0–7) is at y + 0 with inset 0.3, ring 1 (8–15) at y + 0.5 with inset 0.36, ring
        // 2 (16–23) at y + 0.6 with inset 0.39. In each ring, index k + 1 follows k around the
        // octagon and k + 8 sits directly above it, which the quad list relies on.
        var array = new Vector3[] {
            new Vector3(_drawPos.x + cap0, _drawPos.y, _drawPos.z + cap4),
            new Vector3(_drawPos.x + cap1, _drawPos.y, _drawPos.z + cap4),
            new Vector3(_drawPos.x + 1f - cap4, _drawPos.y, _drawPos.z + cap0),
            new Vector3(_drawPos.x + 1f - cap4, _drawPos.y, _drawPos.z + cap1),
            new Vector3(_drawPos.x + cap1, _drawPos.y, _drawPos.z + 1f - cap4),
            new Vector3(_drawPos.x + cap0, _drawPos.y, _drawPos.z + 1f - cap4),
            new Vector3(_drawPos.x + cap4, _drawPos.y, _drawPos.z + cap1),
            new Vector3(_drawPos.x + cap4, _drawPos.y, _drawPos.z + cap0),
            new Vector3(_drawPos.x + cap0, _drawPos.y + 0.5f, _drawPos.z + cap4 * 1.2f),
            new Vector3(_drawPos.x + cap1, _drawPos.y + 0.5f, _drawPos.z + cap4 * 1.2f),
            new Vector3(_drawPos.x + 1f - cap4 * 1.2f, _drawPos.y + 0.5f, _drawPos.z + cap0),
            new Vector3(_drawPos.x + 1f - cap4 * 1.2f, _drawPos.y + 0.5f, _drawPos.z + cap1),
            new Vector3(_drawPos.x + cap1, _drawPos.y + 0.5f, _drawPos.z + 1f - cap4 * 1.2f),
            new Vector3(_drawPos.x + cap0, _drawPos.y + 0.5f, _drawPos.z + 1f - cap4 * 1.2f),
            new Vector3(_drawPos.x + cap4 * 1.2f, _drawPos.y + 0.5f, _drawPos.z + cap1),
            new Vector3(_drawPos.x + cap4 * 1.2f, _drawPos.y + 0.5f, _drawPos.z + cap0),
            new Vector3(_drawPos.x + cap3, _drawPos.y + 0.6f, _drawPos.z + cap4 * 1.3f),
            new Vector3(_drawPos.x + cap2, _drawPos.y + 0.6f, _drawPos.z + cap4 * 1.3f),
            new Vector3(_drawPos.x + 1f - cap4 * 1.3f, _drawPos.y + 0.6f, _drawPos.z + cap3),
            new Vector3(_drawPos.x + 1f - cap4 * 1.3f, _drawPos.y + 0.6f, _drawPos.z + cap2),
            new Vector3(_drawPos.x + cap2, _drawPos.y + 0.6f, _drawPos.z + 1f - cap4 * 1.3f),
            new Vector3(_drawPos.x + cap3, _drawPos.y + 0.6f, _drawPos.z + 1f - cap4 * 1.3f),
            new Vector3(_drawPos.x + cap4 * 1.3f, _drawPos.y + 0.6f, _drawPos.z + cap2),
            new Vector3(_drawPos.x + cap4 * 1.3f, _drawPos.y + 0.6f, _drawPos.z + cap3)
        };
        // One colour is used for every wall vertex, so the wall is shaded evenly rather than per
        // corner.
        var color = _lightingAround[LightingAround.Pos.Middle].ToColor();
        // Each of the four rects covers two neighbouring panels, a flat side and the diagonal
        // after it; for example, panels 0→1 and 1→2 both use the East rect.
        var textureAtlasSize = block.GetUvRect(meshIndex, BlockFace.East, _v, _blockValue);
        var textureAtlasSize2 = block.GetUvRect(meshIndex, BlockFace.West, _v, _blockValue);
        var textureAtlasSize3 = block.GetUvRect(meshIndex, BlockFace.North, _v, _blockValue);
        var textureAtlasSize4 = block.GetUvRect(meshIndex, BlockFace.South, _v, _blockValue);
        var rectTexDamageMap = WorldAccess.MapDamageToUVRect(_blockValue);
        // In each panel pair, both quads use uvMidBot and uvMidTop along their shared vertical
        // edge, so the texture runs on across the corner.
        meshDescription.AddQuad(array[0], BlockShape.uvZero, color, array[1], BlockShape.uvMidBot, color, array[9], BlockShape.uvMidTop, color, array[8], BlockShape.uvLeftTop, color, textureAtlasSize, rectTexDamageMap);
        meshDescription.AddQuad(array[1], BlockShape.uvMidBot, color, array[2], BlockShape.uvRightBot, color, array[10], BlockShape.uvOne, color, array[9], BlockShape.uvMidTop, color, textureAtlasSize, rectTexDamageMap);
        meshDescription.AddQuad(array[2], BlockShape.uvZero, color, array[3], BlockShape.uvMidBot, color, array[11], BlockShape.uvMidTop, color, array[10], BlockShape.uvLeftTop, color, textureAtlasSize2, rectTexDamageMap);
        meshDescription.AddQuad(array[3], BlockShape.uvMidBot, color, array[4], BlockShape.uvRightBot, color, array[12], BlockShape.uvOne, color, array[11], BlockShape.uvMidTop, color, textureAtlasSize2, rectTexDamageMap);
        meshDescription.AddQuad(array[4], BlockShape.uvZero, color, array[5], BlockShape.uvMidBot, color, array[13], BlockShape.uvMidTop, color, array[12], BlockShape.uvLeftTop, color, textureAtlasSize3, rectTexDamageMap);
        meshDescription.AddQuad(array[5], BlockShape.uvMidBot, color, array[6], BlockShape.uvRightBot, color, array[14], BlockShape.uvOne, color, array[13], BlockShape.uvMidTop, color, textureAtlasSize3, rectTexDamageMap);
        meshDescription.AddQuad(array[6], BlockShape.uvZero, color, array[7], BlockShape.uvMidBot, color, array[15], BlockShape.uvMidTop, color, array[14], BlockShape.uvLeftTop, color, textureAtlasSize4, rectTexDamageMap);
        // Closes the lower band by wrapping from array[7] back to array[0] and array[8].
        meshDescription.AddQuad(array[7], BlockShape.uvMidBot, color, array[0], BlockShape.uvRightBot, color, array[8], BlockShape.uvOne, color, array[15], BlockShape.uvMidTop, color, textureAtlasSize4, rectTexDamageMap);
        // The upper band repeats the same pattern between ring 1 and ring 2, with the same rect
        // for each panel pair, and wraps from 15 back to 8.
        meshDescription.AddQuad(array[8], BlockShape.uvZero, color, array[9], BlockShape.uvMidBot, color, array[17], BlockShape.uvMidTop, color, array[16], BlockShape.uvLeftTop, color, textureAtlasSize, rectTexDamageMap);
        meshDescription.AddQuad(array[9], BlockShape.uvMidBot, color, array[10], BlockShape.uvRightBot, color, array[18], BlockShape.uvOne, color, array[17], BlockShape.uvMidTop, color, textureAtlasSize, rectTexDamageMap);
        meshDescription.AddQuad(array[10], BlockShape.uvZero, color, array[11], BlockShape.uvMidBot, color, array[19], BlockShape.uvMidTop, color, array[18], BlockShape.uvLeftTop, color, textureAtlasSize2, rectTexDamageMap);
        meshDescription.AddQuad(array[11], BlockShape.uvMidBot, color, array[12], BlockShape.uvRightBot, color, array[20], BlockShape.uvOne, color, array[19], BlockShape.uvMidTop, color, textureAtlasSize2, rectTexDamageMap);
        meshDescription.AddQuad(array[12], BlockShape.uvZero, color, array[13], BlockShape.uvMidBot, color, array[21], BlockShape.uvMidTop, color, array[20], BlockShape.uvLeftTop, color, textureAtlasSize3, rectTexDamageMap);
        meshDescription.AddQuad(array[13], BlockShape.uvMidBot, color, array[14], BlockShape.uvRightBot, color, array[22], BlockShape.uvOne, color, array[21], BlockShape.uvMidTop, color, textureAtlasSize3, rectTexDamageMap);
        meshDescription.AddQuad(array[14], BlockShape.uvZero, color, array[15], BlockShape.uvMidBot, color, array[23], BlockShape.uvMidTop, color, array[22], BlockShape.uvLeftTop, color, textureAtlasSize4, rectTexDamageMap);
        meshDescription.AddQuad(array[15], BlockShape.uvMidBot, color, array[8], BlockShape.uvRightBot, color, array[16], BlockShape.uvOne, color, array[23], BlockShape.uvMidTop, color, textureAtlasSize4, rectTexDamageMap);
    }

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes) {
        if (_vertices != null) {
            // A supplied array is changed in place, with its existing values kept as offsets added
            // to each cube corner, so the caller sees the shifted positions. Its indices must also
            // be valid in BlockShapeCube.Cube.
            for (int i = 0; i < _vertices.Length; i++) {
                _vertices[i] += BlockShapeCube.Cube[i] + _drawPos;
            }
        } else {
            _vertices = new Vector3[8];
            for (int j = 0; j < _vertices.Length; j++) {
                _vertices[j] = BlockShapeCube.Cube[j] + _drawPos;
            }
        }
        var color = _lightingAround[LightingAround.Pos.Middle].ToColor();
        renderInnerDecorations(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
        // The −1 and +1 shifts are undone inside renderFace, placing the bottom cap at y + 0 and
        // the top cap at y + 0.6.
        renderFace(_blockValue, _drawPos - Vector3.up, BlockFace.Bottom, null, new Color[] {
            color,
            color,
            color,
            color
        }, _meshes, _bWaterLevelReached: false);
        renderFace(_blockValue, _drawPos + Vector3.up, BlockFace.Top, null, new Color[] {
            color,
            color,
            color,
            color
        }, _meshes, _bWaterLevelReached: false);
    }

}
