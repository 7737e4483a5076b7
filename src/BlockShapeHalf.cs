using UnityEngine;

/// <summary>
/// A slab: the lower half of the cell, turned upside down (to the upper half) by rotations 4-7.
/// </summary>
public class BlockShapeHalf : BlockShapeRotatedAbstract
{
	public BlockShapeHalf()
	{
		drawOuterFace = false;
	}

	protected override void createVertices()
	{
		createBox(new Vector3(1f, 0.5f, 1f));
	}
}
