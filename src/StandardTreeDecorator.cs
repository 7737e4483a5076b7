/*
 * Plants trees whose chance depends on the biome, with forest highest, then plains, then
 * mountains, and none elsewhere. TreeDecoratorBase decides whether a site qualifies from
 * getTreeProbability, then calls CreateDecorationAt with the cell below the given position. This
 * class builds a trunk of treeTrunk blocks above that cell and a ball of leaves centred on the
 * trunk top, writing blocks without notification.
 */
using System;
using UnityEngine;

public class StandardTreeDecorator : TreeDecoratorBase
{
		public StandardTreeDecorator (World worldData, WorldBiomeProvider biomeprovider) : base (worldData, biomeprovider)
		{
			
		}
	
		public override Vector3i BlockSize {
				get { return new Vector3i (6, 8, 6); }
		}
	
		#region implemented abstract members of TreeDecoratorBase
		protected override int getTreeProbability (WorldBiomeProvider.Biome biome)
		{
				// The base class compares these values with a random draw. With CONF_TREE_DENS at
				// 1 the draw runs from 0 to 998, so a forest site passes one roll 200 times in
				// 999.
				switch (biome) {
		
				case WorldBiomeProvider.Biome.FOREST:
							return 200;
						
				case WorldBiomeProvider.Biome.PLAINS:
							return 80;
						
				case WorldBiomeProvider.Biome.MOUNTAINS:
							return 40;
						
				default:
							return 0;
		
				}
		}
	
		protected override void CreateDecorationAt (Chunk c, int blockX, int blockY, int blockZ, System.Random random)
		{	
				// A trunk standing on the ground cell, then a crown around its top: the crown keeps to
				// the footprint's width and the tree to BlockSize's height.
				int radius = BlockSize.x / 2 - 1;
				// The radius is 6 / 2 - 1 = 2, and the trunk height is 8 - 2 minus 0, 1 or 2,
				// giving 6, 5 or 4 blocks.
				int trunkHeight = BlockSize.y - radius - random.Next (0, 3);
				BlockValue trunk = Block.FindBlock ("treeTrunk");
				// The loop starts one block above blockY, so the cell passed in keeps its block.
				for (int y = blockY + 1; y <= blockY + trunkHeight; y++) {
						c.SetBlockWithoutNotify (blockX, y, blockZ, trunk);
				}
				// The crown is centred on the top trunk block, which is not type 0, so the leaves
				// leave it in place.
				CreateSphereAt (c, blockX, blockY + trunkHeight, blockZ, radius, 0);
		}
		#endregion
	
		protected void CreateSphereAt (Chunk c, int blockX, int blockY, int blockZ, int radius, byte metadata)
		{
				// Leaves go only into air and only inside this chunk.
				BlockValue leaves = Block.FindBlock ("leaves");
				leaves.meta = metadata;
				for (int x = Math.Max (0, blockX - radius); x <= Math.Min (WorldAccess.ChunkBlockXDim - 1, blockX + radius); x++) {
						for (int z = Math.Max (0, blockZ - radius); z <= Math.Min (WorldAccess.ChunkBlockZDim - 1, blockZ + radius); z++) {
								for (int y = Math.Max (0, blockY - radius); y <= Math.Min (WorldAccess.ChunkBlockYDim - 1, blockY + radius); y++) {
										int dx = x - blockX, dy = y - blockY, dz = z - blockZ;
										// This is a squared-distance test. With radius 2, an
										// offset of (1,1,1) gives 3 and is filled, while (2,1,0)
										// gives 5 and is skipped.
										if (dx * dx + dy * dy + dz * dz <= radius * radius && c.GetBlock (x, y, z).type == 0) {
												c.SetBlockWithoutNotify (x, y, z, leaves);
										}
								}
						}
				}
		}
	
		public override string ToString ()
		{
				return "Standard Tree";
		}
}
