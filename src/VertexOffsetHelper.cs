using UnityEngine;

public class VertexOffsetHelper
{
	/// <summary>
	/// Smoothing offset of one corner of the block at _worldPos. The corner is shared by eight
	/// cells; when there are solid ones and all of them are terrain (drawn into the terrain layer), the
	/// corner moves a sixteenth of a block up or down for each solid cell more or fewer than half,
	/// so flat ground keeps its corners and edges round off. Any other solid block keeps it fixed.
	/// </summary>
	public static Vector3 GetCornerOffset(ChunkCacheNeighborBlocks _blocks, Vector3 _worldPos, Vector3 _corner)
	{
		int cx = (int)_corner.x;
		int cy = (int)_worldPos.y + (int)_corner.y;
		int cz = (int)_corner.z;
		int solid = 0;
		for (int x = cx - 1; x <= cx; x++)
		{
			for (int z = cz - 1; z <= cz; z++)
			{
				for (int y = cy - 1; y <= cy; y++)
				{
					if (y < 0 || y >= WorldAccess.ChunkBlockYDim)
					{
						continue;
					}
					Block block = Block.Blocks[_blocks[x, y, z].type];
					if (!block.IsSolid)
					{
						continue;
					}
					if (block.Shape.MeshIndex != AtlasRegistry.TerrainIndex)
					{
						return Vector3.zero;
					}
					solid++;
				}
			}
		}
		return (solid == 0) ? Vector3.zero : new Vector3(0f, (solid - 4) / 16f, 0f);
	}
}
