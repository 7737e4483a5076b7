using UnityEngine;

/// <summary>
/// How a block looks and collides. The chunk pass asks each neighbour of a cell to draw its face
/// toward that cell (renderFace) unless the cell's own face is drawn full, then lets the cell draw
/// what lies inside it (renderInnerDecorations, by default the whole shape).
/// </summary>
public class BlockShape
{
	public static Vector2 uvZero = new Vector2(0f, 0f);

	public static Vector2 uvOne = new Vector2(1f, 1f);

	public static Vector2 uvRightBot = new Vector2(1f, 0f);

	public static Vector2 uvLeftTop = new Vector2(0f, 1f);

	public static Vector2 uvMidBot = new Vector2(0.5f, 0f);

	public static Vector2 uvMidTop = new Vector2(0.5f, 1f);

	public static Vector2 uvMiddle = new Vector2(0.5f, 0.5f);

	public static Vector4 tngRight = new Vector4(1f, 0f, 0f, -1f);

	public Block block;

	/// <summary>
	/// The atlas layer (AtlasRegistry index) this shape draws into.
	/// </summary>
	public int meshIndex;

	public int baseSide;

	/// <summary>
	/// Whether the faces on the cell boundary are solid, so that neighbours may hide theirs.
	/// </summary>
	public bool drawOuterFace = true;

	public Bounds[] boundsArr;

	public int rotateType;

	public int multiBlockPos;

	public int multiBlockDim;

	/// <summary>
	/// Cells of a shape with this set are left out of the chunk pass.
	/// </summary>
	public bool isSkippedInMesh;

	public bool isComplexMesh;

	public int LightOpacity;

	public BlockShape()
	{
		boundsArr = new Bounds[] { BoundsUtil.BoundsForMinMax(0f, 0f, 0f, 1f, 1f, 1f) };
	}

	public int MeshIndex
	{
		get
		{
			return meshIndex;
		}
		set
		{
			meshIndex = value;
		}
	}

	public int sideAll
	{
		get
		{
			return meshIndex;
		}
		set
		{
			meshIndex = value;
		}
	}

	public virtual bool IsSolid
	{
		get
		{
			return block != null && block.IsSolid;
		}
	}

	public virtual bool IsSolidCube
	{
		get
		{
			return false;
		}
	}

	public virtual void Init(Block _block)
	{
		block = _block;
	}

	public virtual bool isRenderFace(BlockValue _blockValue, BlockFace _face, BlockValue _adjBlockValue)
	{
		return false;
	}

	/// <summary>
	/// Bits of the faces that fill their whole cell side: 1 top, 2 bottom, 4 north, 8 south, 16
	/// west, 32 east.
	/// </summary>
	public virtual int getFacesDrawnFullBitfield(BlockValue _blockValue)
	{
		return 0;
	}

	public virtual void renderFace(BlockValue _blockValue, Vector3 _drawPos, BlockFace _face, Vector3[] _vertices, Color[] _colors, MeshBuilder[] _meshes, bool _bWaterLevelReached)
	{
	}

	public virtual bool isRenderInnerDecoration()
	{
		return false;
	}

	public virtual void renderInnerDecorations(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
	{
		renderFull(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
	}

	public virtual bool isRenderTopDecorations()
	{
		return false;
	}

	public virtual void renderTopDecorations(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
	{
	}

	/// <summary>
	/// Draws the whole shape at _drawPos on its own (icons, previews); this base has no geometry.
	/// </summary>
	public virtual void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
	{
	}

	public virtual Bounds[] GetBounds(BlockValue _blockValue)
	{
		return boundsArr;
	}

	public virtual byte Rotate(byte _rotation)
	{
		return _rotation;
	}

	public virtual BlockValue RotateY(bool _bLeft, BlockValue _blockValue)
	{
		return _blockValue;
	}

	public virtual float GetStepHeight(BlockValue _blockValue, BlockFace crossingFace)
	{
		return 1f;
	}

	public virtual bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace)
	{
		return true;
	}

	/// <summary>
	/// The side faces that step up by more than _stepHeight but less than a full block.
	/// </summary>
	public virtual BlockFaceFlag JumpFaces(BlockValue _blockValue, float _stepHeight)
	{
		BlockFaceFlag result = BlockFaceFlag.None;
		for (int i = 2; i <= 5; i++)
		{
			float h = GetStepHeight(_blockValue, (BlockFace)i);
			if (h > _stepHeight && h < 1f)
			{
				result |= (BlockFaceFlag)(1 << i);
			}
		}
		return result;
	}

	/// <summary>
	/// Where an entity stands after stepping on through _stepFace toward _otherFace: the step's
	/// height, a quarter block from the centre toward _otherFace.
	/// </summary>
	public virtual Vector3 StepMoveOffsetFromCenter(BlockValue _blockValue, BlockFace _stepFace, BlockFace _otherFace, float _stepHeight)
	{
		return FaceDirection(_otherFace) * 0.25f + new Vector3(0f, GetStepHeight(_blockValue, _stepFace), 0f);
	}

	public virtual Quaternion GetPreviewRotation()
	{
		return Quaternion.identity;
	}

	public virtual Vector3 GetPreviewPosition()
	{
		return Vector3.zero;
	}

	/// <summary>
	/// The texture side that shows on _side; sides are not turned by the rotation here.
	/// </summary>
	public virtual int MapSideAndRotationToTextureIdx(BlockValue _blockValue, BlockFace _side)
	{
		return (int)_side;
	}

	public static Vector3 FaceDirection(BlockFace _face)
	{
		switch (_face)
		{
		case BlockFace.Top:
			return Vector3.up;
		case BlockFace.Bottom:
			return Vector3.down;
		case BlockFace.North:
			return Vector3.forward;
		case BlockFace.South:
			return Vector3.back;
		case BlockFace.East:
			return Vector3.right;
		case BlockFace.West:
			return Vector3.left;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// The light of the neighbour beyond a face of a block turned by _rotation (quarter turns about
	/// y, North to East), with that side's light factor.
	/// </summary>
	private static Lighting lightOf(BlockFace _face, byte _rotation, LightingAround _lightingAround)
	{
		if (_face != BlockFace.Top && _face != BlockFace.Bottom)
		{
			BlockFace[] ring = new BlockFace[] { BlockFace.North, BlockFace.East, BlockFace.South, BlockFace.West };
			_face = ring[(System.Array.IndexOf(ring, _face) + (_rotation & 3)) & 3];
		}
		Lighting l;
		switch (_face)
		{
		case BlockFace.Top:
			l = _lightingAround[LightingAround.Pos.Yp1];
			l.side = MeshBuilder.lightFactorTop;
			break;
		case BlockFace.Bottom:
			l = _lightingAround[LightingAround.Pos.Ym1];
			l.side = MeshBuilder.lightFactorBottom;
			break;
		case BlockFace.North:
			l = _lightingAround[LightingAround.Pos.Zp1];
			l.side = MeshBuilder.lightFactorNorth;
			break;
		case BlockFace.South:
			l = _lightingAround[LightingAround.Pos.Zm1];
			l.side = MeshBuilder.lightFactorSouth;
			break;
		case BlockFace.East:
			l = _lightingAround[LightingAround.Pos.Xp1];
			l.side = MeshBuilder.lightFactorEast;
			break;
		default:
			l = _lightingAround[LightingAround.Pos.Xm1];
			l.side = MeshBuilder.lightFactorWest;
			break;
		}
		return l;
	}

	public Lighting lightTop(byte _rotation, LightingAround _lightingAround)
	{
		return lightOf(BlockFace.Top, _rotation, _lightingAround);
	}

	public Lighting lightBottom(byte _rotation, LightingAround _lightingAround)
	{
		return lightOf(BlockFace.Bottom, _rotation, _lightingAround);
	}

	public Lighting lightNorth(byte _rotation, LightingAround _lightingAround)
	{
		return lightOf(BlockFace.North, _rotation, _lightingAround);
	}

	public Lighting lightSouth(byte _rotation, LightingAround _lightingAround)
	{
		return lightOf(BlockFace.South, _rotation, _lightingAround);
	}

	public Lighting lightEast(byte _rotation, LightingAround _lightingAround)
	{
		return lightOf(BlockFace.East, _rotation, _lightingAround);
	}

	public Lighting lightWest(byte _rotation, LightingAround _lightingAround)
	{
		return lightOf(BlockFace.West, _rotation, _lightingAround);
	}
}
