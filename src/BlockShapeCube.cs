using UnityEngine;

/// <summary>
/// The full unit cube. Its six faces are drawn by the chunk pass one at a time, each only toward a
/// cell whose own face is not drawn full. Air uses this shape too and then draws nothing.
/// </summary>
public class BlockShapeCube : BlockShape
{
	/// <summary>
	/// Corners of the unit cell: 0-3 the z=0 side (bottom-left, top-left, top-right, bottom-right),
	/// 4-7 the same at z=1. Bottom ring 0-3-7-4, top ring 1-2-6-5.
	/// </summary>
	public static Vector3[] Cube = new Vector3[]
	{
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 1f, 0f),
		new Vector3(1f, 1f, 0f),
		new Vector3(1f, 0f, 0f),
		new Vector3(0f, 0f, 1f),
		new Vector3(0f, 1f, 1f),
		new Vector3(1f, 1f, 1f),
		new Vector3(1f, 0f, 1f)
	};

	/// <summary>
	/// Corner indices of each face in BlockFace order, listed as the chunk pass lists them.
	/// </summary>
	public static readonly int[][] FaceCorners = new int[][]
	{
		new int[] { 1, 2, 6, 5 },
		new int[] { 3, 0, 4, 7 },
		new int[] { 7, 4, 5, 6 },
		new int[] { 4, 0, 1, 5 },
		new int[] { 0, 3, 2, 1 },
		new int[] { 3, 7, 6, 2 }
	};

	public bool bIsGrassBlockSubstitute;

	public BlockShapeCube()
	{
	}

	public override void Init(Block _block)
	{
		base.Init(_block);
		if (_block is BlockAir)
		{
			drawOuterFace = false;
		}
	}

	public override bool IsSolidCube
	{
		get
		{
			return IsSolid && drawOuterFace;
		}
	}

	public override bool isRenderFace(BlockValue _blockValue, BlockFace _face, BlockValue _adjBlockValue)
	{
		return !(block is BlockAir);
	}

	/// <summary>
	/// All six faces hide what lies behind them, unless the block is see-through or draws no outer
	/// faces.
	/// </summary>
	public override int getFacesDrawnFullBitfield(BlockValue _blockValue)
	{
		return (drawOuterFace && !block.IsTransparent) ? 63 : 0;
	}

	public override void renderFace(BlockValue _blockValue, Vector3 _drawPos, BlockFace _face, Vector3[] _vertices, Color[] _colors, MeshBuilder[] _meshes, bool _bWaterLevelReached)
	{
		Rect uv = block.GetUvRect(meshIndex, _face, _vertices, _blockValue);
		_meshes[meshIndex].AddQuad(_vertices[0], BlockShape.uvZero, _colors[0], _vertices[1], BlockShape.uvRightBot, _colors[1], _vertices[2], BlockShape.uvOne, _colors[2], _vertices[3], BlockShape.uvLeftTop, _colors[3], uv, WorldAccess.MapDamageToUVRect(_blockValue));
	}

	/// <summary>
	/// All six faces at _drawPos; _vertices, when given, are per-corner offsets from the unit cube.
	/// </summary>
	public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
	{
		Vector3[] corners = new Vector3[8];
		for (int i = 0; i < 8; i++)
		{
			corners[i] = Cube[i] + _drawPos + ((_vertices != null) ? _vertices[i] : Vector3.zero);
		}
		Color[] lights = new Color[]
		{
			lightTop(0, _lightingAround).ToColor(),
			lightBottom(0, _lightingAround).ToColor(),
			lightNorth(0, _lightingAround).ToColor(),
			lightWest(0, _lightingAround).ToColor(),
			lightSouth(0, _lightingAround).ToColor(),
			lightEast(0, _lightingAround).ToColor()
		};
		for (int face = 0; face < 6; face++)
		{
			int[] idx = FaceCorners[face];
			Vector3[] v = new Vector3[] { corners[idx[0]], corners[idx[1]], corners[idx[2]], corners[idx[3]] };
			Color c = lights[face];
			renderFace(_blockValue, _drawPos, (BlockFace)face, v, new Color[] { c, c, c, c }, _meshes, false);
		}
	}
}
