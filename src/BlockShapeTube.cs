/*
 * Draws a block as an open octagonal tube. renderInnerDecorations builds the eight wall panels
 * from the eight cube corners it is given. renderFace fills one cap face with an octagon that is a
 * triangle fan around its centre. isRenderFace allows only the Top and Bottom caps, and drops a
 * cap when the neighbour across it draws outer faces or is this same shape. renderFull turns a
 * draw position into cube corners, then emits the walls and both caps without that check.
 */
using UnityEngine;

public class BlockShapeTube : BlockShape
{
	private const float edge = 0.25f;

	private const float edge2 = 0.75f;

	/// <summary>
	/// Clearing drawOuterFace matters to isRenderFace, which suppresses a cap whenever the
	/// neighbouring shape has this flag set.
	/// </summary>
	public BlockShapeTube()
	{
		drawOuterFace = false;
		multiBlockPos = 0;
		return;
	}

	/// <summary>
	/// Side faces always return false, because the walls come from renderInnerDecorations. A cap is
	/// skipped when the shape across it is this same shape, so stacked tube segments show no caps
	/// between them.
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
	/// Rim points 0–7 sit at a quarter and three quarters along each edge of the quad, going
	/// 0→1→2→3→0. Point 8 is the centre, taken as the midpoint of diagonal 0–2. For example, with
	/// _v[0]=(0,0,0) and _v[1]=(1,0,0), points 0 and 1 are (0.25,0,0) and (0.75,0,0).
	/// </summary>
	public override void renderFace(BlockValue _blockValue, Vector3 _worldPos, BlockFace _face, Vector3[] _v, Color[] _c, MeshBuilder[] _meshes, bool _bWaterLevelReached)
	{
		Vector3[] array = new Vector3[9]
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
		// Each rim colour is the average of the two corner colours on its edge, and the centre
		// colour averages corners 0 and 2.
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
		// Eight triangles fan around the centre, each made of two consecutive rim points plus
		// point 8. The rim UVs lie on the unit square's edges at 0.25 and 0.75, matching where the
		// points sit in the quad.
		meshDescription.AddTriangle(array[0], new Vector2(0.25f, 0f), array2[0], array[1], new Vector2(0.75f, 0f), array2[1], array[8], BlockShape.uvMiddle, array2[0], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[1], new Vector2(0.75f, 0f), array2[1], array[2], new Vector2(1f, 0.25f), array2[2], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[2], new Vector2(1f, 0.25f), array2[2], array[3], new Vector2(1f, 0.75f), array2[3], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[3], new Vector2(1f, 0.75f), array2[3], array[4], new Vector2(0.75f, 1f), array2[4], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[4], new Vector2(0.75f, 1f), array2[4], array[5], new Vector2(0.25f, 1f), array2[5], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[5], new Vector2(0.25f, 1f), array2[5], array[6], new Vector2(0f, 0.75f), array2[6], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[6], new Vector2(0f, 0.75f), array2[6], array[7], new Vector2(0f, 0.25f), array2[7], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		meshDescription.AddTriangle(array[7], new Vector2(0f, 0.25f), array2[7], array[0], new Vector2(0.25f, 0f), array2[0], array[8], BlockShape.uvMiddle, array2[8], _uv, _damageUVTemp);
		return;
	}

	public override bool isRenderInnerDecoration()
	{
		return true;
	}

	/// <summary>
	/// _v must hold eight cube corners. Points 0–7 form an octagon from corner loop 0,3,7,4, and
	/// points 8–15 form the matching octagon from loop 1,2,6,5, so point i and point i+8 lie on the
	/// same wall edge. Each quad joins i, i+1, i+9 and i+8.
	/// </summary>
	public override void renderInnerDecorations(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _v, LightingAround _lightingAround, MeshBuilder[] _meshes)
	{
		MeshBuilder meshDescription = _meshes[meshIndex];
		Vector3[] array = new Vector3[16]
		{
			_v[0] + (_v[3] - _v[0]) * 0.25f,
			_v[0] + (_v[3] - _v[0]) * 0.75f,
			_v[3] + (_v[7] - _v[3]) * 0.25f,
			_v[3] + (_v[7] - _v[3]) * 0.75f,
			_v[7] + (_v[4] - _v[7]) * 0.25f,
			_v[7] + (_v[4] - _v[7]) * 0.75f,
			_v[4] + (_v[0] - _v[4]) * 0.25f,
			_v[4] + (_v[0] - _v[4]) * 0.75f,
			_v[1] + (_v[2] - _v[1]) * 0.25f,
			_v[1] + (_v[2] - _v[1]) * 0.75f,
			_v[2] + (_v[6] - _v[2]) * 0.25f,
			_v[2] + (_v[6] - _v[2]) * 0.75f,
			_v[6] + (_v[5] - _v[6]) * 0.25f,
			_v[6] + (_v[5] - _v[6]) * 0.75f,
			_v[5] + (_v[1] - _v[5]) * 0.25f,
			_v[5] + (_v[1] - _v[5]) * 0.75f
		};
		// The whole wall takes one colour from the middle lighting sample rather than per-corner
		// lighting.
		Color _c = _lightingAround[LightingAround.Pos.Middle].ToColor();
		Rect uv = block.GetUvRect(meshIndex, BlockFace.North, _v, _blockValue);
		Rect uv2 = block.GetUvRect(meshIndex, BlockFace.West, _v, _blockValue);
		Rect uv3 = block.GetUvRect(meshIndex, BlockFace.South, _v, _blockValue);
		Rect uv4 = block.GetUvRect(meshIndex, BlockFace.East, _v, _blockValue);
		Rect _damageUVTemp = WorldAccess.MapDamageToUVRect(_blockValue);
		// Panels go in pairs using the North, West, South and East UV rects in turn. The first
		// panel of a pair takes the left half of the texture (uvZero to uvMidTop) and the second
		// the right half, so one side texture spans two panels.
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
	/// A given vertex array is offset in place by the Cube corner plus _drawPos, so the caller's
	/// array changes. The loop runs to _vertices.Length, so that array must not be longer than
	/// Cube. If the array is null, eight fresh corners are built.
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
		// Walls are drawn first, then both caps, with no call to isRenderFace. The caps use
		// corners 1,2,6,5 and 3,0,4,7, and every corner gets the same single colour.
		this.renderInnerDecorations(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
		this.renderFace(_blockValue, _drawPos, BlockFace.Bottom, new Vector3[4]
		{
			_vertices[1],
			_vertices[2],
			_vertices[6],
			_vertices[5]
		}, new Color[4] { c, c, c, c }, _meshes, false);
		this.renderFace(_blockValue, _drawPos, BlockFace.Top, new Vector3[4]
		{
			_vertices[3],
			_vertices[0],
			_vertices[4],
			_vertices[7]
		}, new Color[4] { c, c, c, c }, _meshes, false);
		return;
	}
}
