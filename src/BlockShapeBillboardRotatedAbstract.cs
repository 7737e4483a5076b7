using UnityEngine;

/// <summary>
/// A plant or sign made of free-standing planes that turn with the block: no cell faces, nothing
/// covered, no collision, drawn as an inner decoration.
/// </summary>
public class BlockShapeBillboardRotatedAbstract : BlockShapeRotatedAbstract
{
	public BlockShapeBillboardRotatedAbstract()
	{
		drawOuterFace = false;
		drawInnerFace = false;
	}

	/// <summary>
	/// One plane through the cell centre, facing z.
	/// </summary>
	protected override void createVertices()
	{
		vertices = new Vector3[]
		{
			new Vector3(0f, 0f, 0.5f),
			new Vector3(0f, 1f, 0.5f),
			new Vector3(1f, 1f, 0.5f),
			new Vector3(1f, 0f, 0.5f)
		};
	}

	/// <summary>
	/// The plane of vertices 0-3 (bottom-left, top-left, top-right, bottom-right), seen from both
	/// sides, lit by the block's own cell.
	/// </summary>
	public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
	{
		byte sun = _lightingAround[LightingAround.Pos.Middle].sun;
		byte light = _lightingAround[LightingAround.Pos.Middle].block;
		Vector3[] v = rotateVertices(vertices, _drawPos, _blockValue);
		MeshBuilder mesh = _meshes[meshIndex];
		mesh.AddFace(v[0], v[3], v[2], v[1], _blockValue, MeshBuilder.defaultNormal, BlockFace.South, sun, light, meshIndex);
		mesh.AddFace(v[3], v[0], v[1], v[2], _blockValue, MeshBuilder.defaultNormal, BlockFace.South, sun, light, meshIndex);
	}

	public override Bounds[] GetBounds(BlockValue _blockValue)
	{
		return boundsArr;
	}

	public override float GetStepHeight(BlockValue _blockValue, BlockFace crossingFace)
	{
		return 0f;
	}

	public override bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace)
	{
		return false;
	}

	/// <summary>
	/// Quarter turns about y, 0-3.
	/// </summary>
	public override byte Rotate(byte _rotation)
	{
		return (byte)((_rotation + 1) & 3);
	}
}
