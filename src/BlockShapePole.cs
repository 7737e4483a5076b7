using UnityEngine;

/// <summary>
/// A square column a quarter of the cell wide, standing in the origin corner.
/// </summary>
public class BlockShapePole : BlockShapeRotatedAbstract
{
	public BlockShapePole()
	{
		drawOuterFace = false;
	}

	protected override void createVertices()
	{
		createBox(new Vector3(0.25f, 1f, 0.25f));
	}
}
