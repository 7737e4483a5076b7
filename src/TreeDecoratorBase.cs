/*
 * Shared placement logic for tree decorators. Decorate validates the given local position and, if
 * it passes, has the subclass build the tree with y lowered by one. Validation checks a height
 * band, a biome-weighted random roll, TheSpaceAroundTrunkHereIsEmpty, that the biome matches
 * across the footprint, and then the same roll a second time. The biome found at the first lookup
 * is kept in m_CurrentBiome and reused by the later checks.
 */
using System;
using UnityEngine;

/// <summary>
/// Generic base class for tree decorator
/// </summary>
public abstract class TreeDecoratorBase : Decoration
{
		/// <summary>
		/// This field is set by IsAValidLocationforDecoration and hides the base class's field of
		/// the same name.
		/// </summary>
		new protected WorldBiomeProvider.Biome m_CurrentBiome;
		/// <summary>
		/// Define for each biome the probability of this tree to spawn
		/// [0 ..999] the higher, the more probable
		/// </summary>
		protected abstract int getTreeProbability (WorldBiomeProvider.Biome biome);
	
		protected abstract void CreateDecorationAt (Chunk c, int blockX, int blockY, int blockZ, System.Random random);
	
		public TreeDecoratorBase (World worldData, WorldBiomeProvider biomeprovider) : base (worldData, biomeprovider)
		{
		
		}
	
		public override bool Decorate (Chunk chunk, Vector3i localBlockPosition, System.Random random)
		{
				int blockX = localBlockPosition.x;
				int blockZ = localBlockPosition.z;
			
				if (IsAValidLocationforDecoration (chunk, blockX, localBlockPosition.y, blockZ, random)) {
						// StandardTreeDecorator begins its trunk one block above this lowered y,
						// which puts the trunk at the given position's y.
						CreateDecorationAt (chunk, blockX, localBlockPosition.y - 1, blockZ, random);
						return true;
				}
			
				return false;
		}
	
		protected bool IsAValidLocationforDecoration (Chunk c, int blockX, int blockY, int blockZ, System.Random random)
		{
			
				if (blockY < TerrainConfiguration.CONF_WATER_LEVEL + 3 || blockY > 128) {
						return false;
				}
			
				m_CurrentBiome = m_BiomeProvider.getBiomeAt (c.getBlockWorldPosX (blockX), c.getBlockWorldPosZ (blockZ));
				// The draw runs from 0 to 999 times the density, minus one. With density 1 and a
				// probability of 80, one roll passes 80 times in 999, and since the roll repeats
				// further on, both rolls together pass about 0.6 percent of the time.
				if (random.Next (0, (int)(999f * TerrainConfiguration.CONF_TREE_DENS)) >= getTreeProbability (m_CurrentBiome)) {			
						return false;
				}
				
				if (!TheSpaceAroundTrunkHereIsEmpty (c, blockX, blockY, blockZ, random)) {
						return false;
				}
			
				// The bounds are half-open: with BlockSize.x of 6, x runs from blockX - 3 to
				// blockX + 2.
				for (int x = blockX - BlockSize.x / 2; x < blockX + (BlockSize.x / 2); x++) {
						for (int z = blockZ - BlockSize.z / 2; z < blockZ + (BlockSize.z / 2); z++) {			
								if (m_BiomeProvider.getBiomeAt (c.getBlockWorldPosX (x), c.getBlockWorldPosZ (z)) != m_CurrentBiome) {			
										return false;
								}
						}
				}
			
				if (random.Next (0, (int)(999f * TerrainConfiguration.CONF_TREE_DENS)) >= getTreeProbability (m_CurrentBiome)) {			
						return false;
				}
			
				return true;
		}

}
