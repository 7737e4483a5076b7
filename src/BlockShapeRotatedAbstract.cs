using UnityEngine;

/// <summary>
/// A shape made of its own vertices inside the unit cell, turned about the cell centre by the
/// block's rotation: rotation 0-3 a quarter turn each about y, 4-7 the same upside down. It draws
/// everything as an inner decoration.
/// </summary>
public class BlockShapeRotatedAbstract : BlockShape
{
	protected static Vector3 centre = new Vector3(0.5f, 0.5f, 0.5f);

	protected Vector3[] vertices;

	public bool drawInnerFace = true;

	public byte bRotatedTexturing;

	public byte defaultRotation;

	/// <summary>
	/// Moves the vertices before they are turned.
	/// </summary>
	public Vector3 vecOffset = Vector3.zero;

	/// <summary>
	/// Turn applied before the block's rotation.
	/// </summary>
	public Quaternion rotDefault = Quaternion.identity;

	public BlockShapeRotatedAbstract()
	{
	}

	public override void Init(Block _block)
	{
		base.Init(_block);
		createVertices();
	}

	/// <summary>
	/// The unit box.
	/// </summary>
	protected virtual void createVertices()
	{
		createBox(Vector3.one);
	}

	/// <summary>
	/// The 8 corners of a box of _size in the origin corner, in the order of BlockShapeCube.Cube.
	/// </summary>
	protected void createBox(Vector3 _size)
	{
		vertices = new Vector3[8];
		for (int i = 0; i < 8; i++)
		{
			vertices[i] = Vector3.Scale(BlockShapeCube.Cube[i], _size);
		}
	}

	public virtual Quaternion GetRotation(BlockValue _blockValue)
	{
		byte rotation = _blockValue.rotation;
		if (rotation < 4)
		{
			return Quaternion.AngleAxis(90f * rotation, Vector3.up);
		}
		if (rotation < 8)
		{
			return Quaternion.AngleAxis(90f * (rotation - 4), Vector3.up) * Quaternion.AngleAxis(180f, Vector3.forward);
		}
		return Quaternion.identity;
	}

	public virtual Vector3 GetRotationOffset(BlockValue _blockValue)
	{
		return Vector3.zero;
	}

	/// <summary>
	/// A new array of _v offset by vecOffset, turned about the cell centre, moved by the rotation
	/// offset and placed at _drawPos.
	/// </summary>
	protected Vector3[] rotateVertices(Vector3[] _v, Vector3 _drawPos, BlockValue _blockValue)
	{
		Quaternion q = GetRotation(_blockValue) * rotDefault;
		Vector3 offset = GetRotationOffset(_blockValue) + _drawPos;
		Vector3[] result = new Vector3[_v.Length];
		for (int i = 0; i < _v.Length; i++)
		{
			result[i] = q * (_v[i] + vecOffset - centre) + centre + offset;
		}
		return result;
	}

	public override bool isRenderInnerDecoration()
	{
		return true;
	}

	/// <summary>
	/// The box of the 8 vertices, each face lit from the neighbour it turns toward.
	/// </summary>
	public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
	{
		Vector3[] v = rotateVertices(vertices, _drawPos, _blockValue);
		byte rotation = _blockValue.rotation;
		Lighting[] lights = new Lighting[]
		{
			lightTop(rotation, _lightingAround),
			lightBottom(rotation, _lightingAround),
			lightNorth(rotation, _lightingAround),
			lightWest(rotation, _lightingAround),
			lightSouth(rotation, _lightingAround),
			lightEast(rotation, _lightingAround)
		};
		MeshBuilder mesh = _meshes[meshIndex];
		for (int face = 0; face < 6; face++)
		{
			int[] f = BlockShapeCube.FaceCorners[face];
			mesh.AddQuad(v[f[0]], v[f[1]], v[f[2]], v[f[3]], _blockValue, (BlockFace)face, lights[face], meshIndex);
		}
	}

	/// <summary>
	/// The box around the turned vertices.
	/// </summary>
	public override Bounds[] GetBounds(BlockValue _blockValue)
	{
		Vector3[] v = rotateVertices(vertices, Vector3.zero, _blockValue);
		Vector3 min = v[0];
		Vector3 max = v[0];
		for (int i = 1; i < v.Length; i++)
		{
			min = Vector3.Min(min, v[i]);
			max = Vector3.Max(max, v[i]);
		}
		boundsArr[0] = BoundsUtil.BoundsForMinMax(min.x, min.y, min.z, max.x, max.y, max.z);
		return boundsArr;
	}

	/// <summary>
	/// One steps up to the top of the shape.
	/// </summary>
	public override float GetStepHeight(BlockValue _blockValue, BlockFace crossingFace)
	{
		Bounds[] bounds = GetBounds(_blockValue);
		float top = 0f;
		for (int i = 0; i < bounds.Length; i++)
		{
			top = Mathf.Max(top, bounds[i].max.y);
		}
		return top;
	}

	public override byte Rotate(byte _rotation)
	{
		_rotation++;
		if (_rotation > 7)
		{
			_rotation = 0;
		}
		return _rotation;
	}

	/// <summary>
	/// A quarter turn about y within the upright (0-3) or upside-down (4-7) group.
	/// </summary>
	public override BlockValue RotateY(bool _bLeft, BlockValue _blockValue)
	{
		byte rotation = _blockValue.rotation;
		if (rotation < 8)
		{
			int group = rotation & 4;
			int yaw = (rotation & 3) + (_bLeft ? 3 : 1);
			_blockValue.rotation = (byte)(group | (yaw & 3));
		}
		return _blockValue;
	}
}
