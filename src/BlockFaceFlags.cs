using UnityEngine;

public class BlockFaceFlags
{
	/// <summary>
	/// The faces of the block cell at _blockPos that look toward _pos.
	/// </summary>
	public static BlockFaceFlag FrontSidesFromPosition(Vector3i _blockPos, Vector3 _pos)
	{
		BlockFaceFlag result = BlockFaceFlag.None;
		if (_pos.x < _blockPos.x)
		{
			result |= BlockFaceFlag.West;
		}
		else if (_pos.x > _blockPos.x + 1)
		{
			result |= BlockFaceFlag.East;
		}
		if (_pos.z < _blockPos.z)
		{
			result |= BlockFaceFlag.South;
		}
		else if (_pos.z > _blockPos.z + 1)
		{
			result |= BlockFaceFlag.North;
		}
		if (_pos.y < _blockPos.y)
		{
			result |= BlockFaceFlag.Bottom;
		}
		else if (_pos.y > _blockPos.y + 1)
		{
			result |= BlockFaceFlag.Top;
		}
		return result;
	}

	public static BlockFaceFlag FromBlockFace(BlockFace _face)
	{
		if (_face == BlockFace.None)
		{
			return BlockFaceFlag.None;
		}
		return (BlockFaceFlag)(1 << (int)_face);
	}

	/// <summary>
	/// The lowest face whose bit is set; None for no bit.
	/// </summary>
	public static BlockFace ToBlockFace(BlockFaceFlag _flags)
	{
		for (int i = 0; i < 6; i++)
		{
			if (((int)_flags & (1 << i)) != 0)
			{
				return (BlockFace)i;
			}
		}
		return BlockFace.None;
	}

	public static BlockFace OppositeFace(BlockFace _face)
	{
		switch (_face)
		{
		case BlockFace.Top:
			return BlockFace.Bottom;
		case BlockFace.Bottom:
			return BlockFace.Top;
		case BlockFace.North:
			return BlockFace.South;
		case BlockFace.South:
			return BlockFace.North;
		case BlockFace.West:
			return BlockFace.East;
		case BlockFace.East:
			return BlockFace.West;
		}
		return BlockFace.None;
	}

	/// <summary>
	/// Yaw in degrees looking out through the face: North (+z) 0, East (+x) 90, South 180, West 270.
	/// </summary>
	public static float YawForDirection(BlockFace _face)
	{
		switch (_face)
		{
		case BlockFace.East:
			return 90f;
		case BlockFace.South:
			return 180f;
		case BlockFace.West:
			return 270f;
		}
		return 0f;
	}
}
