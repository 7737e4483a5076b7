/*
 * Static block-render entry point whose body adds nothing to the mesh.
 */
using UnityEngine;

public class RenderBlock
{
	public static void renderBlock(Block _block, Vector3 _drawPos, IBlockAccess _blockAccess, Vector3i _blockPos, byte _sunlight, byte _blocklight, MeshBuilder _mesh)
	{
	}
}
