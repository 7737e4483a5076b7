/*
 * Draws a block as a narrower octagonal tube whose geometry comes straight from the draw position;
 * the cube corners are used only to pick UV rects. The walls run from the block's base to one unit
 * above it, inset 0.3 from each side. renderFace fills a cap at a chosen height and reverses the
 * rim order for the Bottom face. renderFull shifts the position it hands to each cap call so the
 * caps meet the wall rings. Visibility rules match BlockShapeTube: only Top and Bottom caps, and
 * none against a matching shape.
 */
using UnityEngine;

public class BlockShapeTubeHalf : BlockShape
{
	/// <summary>
	/// The octagon spans 0.3 to 0.7 on both x and z, and each straight side that faces a cell side
	/// runs from s1 to s2, a width of about 0.17. The code writes these values as literals.
	/// </summary>
	public const float s1 = 0.415f;

	public const float s2 = 0.585000026f;

	public const float depth = 0.300000012f;

	public BlockShapeTubeHalf()
	{
		// isRenderFace suppresses a cap when the neighbouring shape has this flag set.
		drawOuterFace = false;
		multiBlockPos = 0;
		return;
	}

	/// <summary>
	/// Sides are never drawn here because renderInnerDecorations makes the walls. A cap is skipped
	/// against this same shape or a shape that draws outer faces.
	/// </summary>
	public override bool isRenderFace(BlockValue _blockValue, BlockFace _face, BlockValue _adjBlockValue)
	{
		if (_face == BlockFace.Top || _face == BlockFace.Bottom)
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

	/// <summary>
	/// Unlike BlockShapeTube, vertex positions are built from _drawPos and not from _v; _v only
	/// feeds GetUvRect. The cap lies flat at the height of _drawPos.y.
	/// </summary>
	public override void renderFace(BlockValue _blockValue, Vector3 _drawPos, BlockFace _face, Vector3[] _v, Color[] _c, MeshBuilder[] _meshes, bool _bWaterLevelReached)
	{
		Vector3[] array;
		// For Bottom the position is raised one unit, undoing the lowering done by renderFull, and
		// the rim is listed in the opposite rotational direction so the triangles wind the other
		// way. For example, with _drawPos=(10,5,20) the bottom call receives (10,4,20), lifts it
		// to (10,5,20), and its first rim point is (10.3,5,20.415). The top call receives
		// (10,6,20), and its first point is (10.415,6,20.3).
		if (_face == BlockFace.Bottom)
		{
			_drawPos += Vector3.up;
			array = new Vector3[9]
			{
				new Vector3(_drawPos.x + 0.300000012f, _drawPos.y, _drawPos.z + 0.415f),
				new Vector3(_drawPos.x + 0.300000012f, _drawPos.y, _drawPos.z + 0.585000026f),
				new Vector3(_drawPos.x + 0.415f, _drawPos.y, _drawPos.z + 1f - 0.300000012f),
				new Vector3(_drawPos.x + 0.585000026f, _drawPos.y, _drawPos.z + 1f - 0.300000012f),
				new Vector3(_drawPos.x + 1f - 0.300000012f, _drawPos.y, _drawPos.z + 0.585000026f),
				new Vector3(_drawPos.x + 1f - 0.300000012f, _drawPos.y, _drawPos.z + 0.415f),
				new Vector3(_drawPos.x + 0.585000026f, _drawPos.y, _drawPos.z + 0.300000012f),
				new Vector3(_drawPos.x + 0.415f, _drawPos.y, _drawPos.z + 0.300000012f),
				new Vector3(_drawPos.x + 0.5f, _drawPos.y, _drawPos.z + 0.5f)
			};
		}
		else
		{
			array = new Vector3[9]
			{
				new Vector3(_drawPos.x + 0.415f, _drawPos.y, _drawPos.z + 0.300000012f),
				new Vector3(_drawPos.x + 0.585000026f, _drawPos.y, _drawPos.z + 0.300000012f),
				new Vector3(_drawPos.x + 1f - 0.300000012f, _drawPos.y, _drawPos.z + 0.415f),
				new Vector3(_drawPos.x + 1f - 0.300000012f, _drawPos.y, _drawPos.z + 0.585000026f),
				new Vector3(_drawPos.x + 0.585000026f, _drawPos.y, _drawPos.z + 1f - 0.300000012f),
				new Vector3(_drawPos.x + 0.415f, _drawPos.y, _drawPos.z + 1f - 0.300000012f),
				new Vector3(_drawPos.x + 0.300000012f, _drawPos.y, _drawPos.z + 0.585000026f),
				new Vector3(_drawPos.x + 0.300000012f, _drawPos.y, _drawPos.z + 0.415f),
				new Vector3(_drawPos.x + 0.5f, _drawPos.y, _drawPos.z + 0.5f)
			};
		}
		// Colours still come from the four corner colours, averaged per edge as in BlockShapeTube,
		// even though positions ignore _v.
		Color[] array2 = new Color[9]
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
		MeshBuilder meshDescription = _meshes[meshIndex];
		Rect _uv = block.GetUvRect(meshIndex, _face, _v, _blockValue);
		Rect _damageUVTemp = WorldAccess.MapDamageToUVRect(_blockValue);
		// The rim UVs lie on the unit square's edges at 0.415 and 0.585 while positions span 0.3
		// to 0.7, so the texture is squeezed onto the smaller octagon. A rim point at x offset 0.3
		// gets u=0.
		meshDescription.AddTriangle(array[0], new Vector2(0.415f, 0f), array2[0], array[1], new Vector2(0.585000026f, 0f), array2[1], array[8], BlockShape.uvMiddle, array2[0], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[1], new Vector2(0.585000026f, 0f), array2[1], array[2], new Vector2(1f, 0.415f), array2[2], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[2], new Vector2(1f, 0.415f), array2[2], array[3], new Vector2(1f, 0.585000026f), array2[3], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[3], new Vector2(1f, 0.585000026f), array2[3], array[4], new Vector2(0.585000026f, 1f), array2[4], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[4], new Vector2(0.585000026f, 1f), array2[4], array[5], new Vector2(0.415f, 1f), array2[5], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[5], new Vector2(0.415f, 1f), array2[5], array[6], new Vector2(0f, 0.585000026f), array2[6], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[6], new Vector2(0f, 0.585000026f), array2[6], array[7], new Vector2(0f, 0.415f), array2[7], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[7], new Vector2(0f, 0.415f), array2[7], array[0], new Vector2(0.415f, 0f), array2[0], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		return;
	}

	public override bool isRenderInnerDecoration()
	{
		return true;
	}

	/// <summary>
	/// Points 0–7 form a ring at _drawPos.y and points 8–15 the same ring one unit higher, so point
	/// i sits directly below point i+8. Each quad joins i, i+1, i+9 and i+8. _v only selects the UV
	/// rect for each side.
	/// </summary>
	public override void renderInnerDecorations(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _v, LightingAround _lightingAround, MeshBuilder[] _meshes)
	{
		MeshBuilder meshDescription = _meshes[meshIndex];
		Vector3[] array = new Vector3[16]
		{
			new Vector3(_drawPos.x + 0.415f, _drawPos.y, _drawPos.z + 0.300000012f),
			new Vector3(_drawPos.x + 0.585000026f, _drawPos.y, _drawPos.z + 0.300000012f),
			new Vector3(_drawPos.x + 1f - 0.300000012f, _drawPos.y, _drawPos.z + 0.415f),
			new Vector3(_drawPos.x + 1f - 0.300000012f, _drawPos.y, _drawPos.z + 0.585000026f),
			new Vector3(_drawPos.x + 0.585000026f, _drawPos.y, _drawPos.z + 1f - 0.300000012f),
			new Vector3(_drawPos.x + 0.415f, _drawPos.y, _drawPos.z + 1f - 0.300000012f),
			new Vector3(_drawPos.x + 0.300000012f, _drawPos.y, _drawPos.z + 0.585000026f),
			new Vector3(_drawPos.x + 0.300000012f, _drawPos.y, _drawPos.z + 0.415f),
			new Vector3(_drawPos.x + 0.415f, _drawPos.y + 1f, _drawPos.z + 0.300000012f),
			new Vector3(_drawPos.x + 0.585000026f, _drawPos.y + 1f, _drawPos.z + 0.300000012f),
			new Vector3(_drawPos.x + 1f - 0.300000012f, _drawPos.y + 1f, _drawPos.z + 0.415f),
			new Vector3(_drawPos.x + 1f - 0.300000012f, _drawPos.y + 1f, _drawPos.z + 0.585000026f),
			new Vector3(_drawPos.x + 0.585000026f, _drawPos.y + 1f, _drawPos.z + 1f - 0.300000012f),
			new Vector3(_drawPos.x + 0.415f, _drawPos.y + 1f, _drawPos.z + 1f - 0.300000012f),
			new Vector3(_drawPos.x + 0.300000012f, _drawPos.y + 1f, _drawPos.z + 0.585000026f),
			new Vector3(_drawPos.x + 0.300000012f, _drawPos.y + 1f, _drawPos.z + 0.415f)
		};
		// The walls take one lighting colour, from the middle sample.
		Color _c = _lightingAround[LightingAround.Pos.Middle].ToColor();
		Rect uv = block.GetUvRect(meshIndex, BlockFace.North, _v, _blockValue);
		Rect uv2 = block.GetUvRect(meshIndex, BlockFace.West, _v, _blockValue);
		Rect uv3 = block.GetUvRect(meshIndex, BlockFace.South, _v, _blockValue);
		Rect uv4 = block.GetUvRect(meshIndex, BlockFace.East, _v, _blockValue);
		Rect _damageUVTemp = WorldAccess.MapDamageToUVRect(_blockValue);
		// As in BlockShapeTube, each side's UV rect covers two panels, left half then right half.
		meshDescription.AddQuad(array[0], BlockShape.uvZero, _c, array[1], BlockShape.uvMidBot, _c, array[9], BlockShape.uvMidTop, _c, array[8], BlockShape.uvLeftTop, _c, uv, _damageUVTemp);
		meshDescription.AddQuad(array[1], BlockShape.uvMidBot, _c, array[2], BlockShape.uvRightBot, _c, array[10], BlockShape.uvOne, _c, array[9], BlockShape.uvMidTop, _c, uv, _damageUVTemp);
		meshDescription.AddQuad(array[2], BlockShape.uvZero, _c, array[3], BlockShape.uvMidBot, _c, array[11], BlockShape.uvMidTop, _c, array[10], BlockShape.uvLeftTop, _c, uv2, _damageUVTemp);
		meshDescription.AddQuad(array[3], BlockShape.uvMidBot, _c, array[4], BlockShape.uvRightBot, _c, array[12], BlockShape.uvOne, _c, array[11], BlockShape.uvMidTop, _c, uv2, _damageUVTemp);
		meshDescription.AddQuad(array[4], BlockShape.uvZero, _c, array[5], BlockShape.uvMidBot, _c, array[13], BlockShape.uvMidTop, _c, array[12], BlockShape.uvLeftTop, _c, uv3, _damageUVTemp);
		meshDescription.AddQuad(array[5], BlockShape.uvMidBot, _c, array[6], BlockShape.uvRightBot, _c, array[14], BlockShape.uvOne, _c, array[13], BlockShape.uvMidTop, _c, uv3, _damageUVTemp);
		meshDescription.AddQuad(array[6], BlockShape.uvZero, _c, array[7], BlockShape.uvMidBot, _c, array[15], BlockShape.uvMidTop, _c, array[14], BlockShape.uvLeftTop, _c, uv4, _damageUVTemp);
		meshDescription.AddQuad(array[7], BlockShape.uvMidBot, _c, array[0], BlockShape.uvRightBot, _c, array[8], BlockShape.uvOne, _c, array[15], BlockShape.uvMidTop, _c, uv4, _damageUVTemp);
		return;
	}

	/// <summary>
	/// The corner array is offset in place as in BlockShapeTube. Although the geometry ignores
	/// these corners, they still reach GetUvRect and supply the cap's UV rect.
	/// </summary>
	public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
	{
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
		Color c = _lightingAround[LightingAround.Pos.Middle].ToColor();
		this.renderInnerDecorations(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
		// The bottom call passes _drawPos minus one unit, which renderFace raises back to the
		// base. The top call passes _drawPos plus one unit, so the caps sit at the two heights of
		// the wall rings.
		this.renderFace(_blockValue, _drawPos - Vector3.up, BlockFace.Bottom, new Vector3[4]
		{
			_vertices[1],
			_vertices[2],
			_vertices[6],
			_vertices[5]
		}, new Color[4] { c, c, c, c }, _meshes, false);
		this.renderFace(_blockValue, _drawPos + Vector3.up, BlockFace.Top, new Vector3[4]
		{
			_vertices[3],
			_vertices[0],
			_vertices[4],
			_vertices[7]
		}, new Color[4] { c, c, c, c }, _meshes, false);
		return;
	}
}
