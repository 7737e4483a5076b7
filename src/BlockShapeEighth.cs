using UnityEngine;

/// <summary>
/// A cube of half the cell's size in the origin corner; the rotations move it to the other corners
/// (0-3 on the floor, 4-7 at the ceiling), and 12 and 13 leave it where GetRotationOffset puts it.
/// </summary>
public class BlockShapeEighth : BlockShapeRotatedAbstract
{
	public BlockShapeEighth()
	{
		drawOuterFace = false;
	}

	protected override void createVertices()
	{
		createBox(new Vector3(0.5f, 0.5f, 0.5f));
	}

	/// <summary>
	/// Steps through 0-7, then 12 and 13, and back to 0.
	/// </summary>
	public override byte Rotate(byte _rotation)
	{
		if (_rotation < 7)
		{
			return (byte)(_rotation + 1);
		}
		if (_rotation == 7)
		{
			return 12;
		}
		if (_rotation == 12)
		{
			return 13;
		}
		return 0;
	}

	public override Vector3 GetPreviewPosition()
	{
		return new Vector3(0.25f, 0.25f, 0.25f);
	}
}
