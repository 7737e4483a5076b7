using System;
using UnityEngine;

public class StandardTreeDecorator : TreeDecoratorBase
{
		public StandardTreeDecorator (World worldData, WorldBiomeProvider biomeprovider) : base (worldData, biomeprovider)
		{
			
		}
	
		/// <summary>
		/// With a width of 6, the biome check scans x and z from -3 to +2 around the trunk.
		/// </summary>
		public override Vector3i BlockSize {
				get { return new Vector3i (6, 8, 6); }
		}
	
		#region implemented abstract members of TreeDecoratorBase
		/// <summary>
		/// Chance per roll is value over 999 times CONF_TREE_DENS; with density 1, FOREST gives
		/// 200/999, about 20 percent.
		/// </summary>
		protected override int getTreeProbability (WorldBiomeProvider.Biome biome)
		{
				switch (biome) {
		
				case WorldBiomeProvider.Biome.FOREST:
							return 200;
						
				case WorldBiomeProvider.Biome.PLAINS:
							return 80;
						
				case WorldBiomeProvider.Biome.MOUNTAINS:
							return 40;
						
				// Any other biome gets 0, so no trees spawn there.
				default:
							return 0;
		
				}
		}
	
		protected override void CreateDecorationAt (Chunk c, int blockX, int blockY, int blockZ, System.Random random)
		{	
		
		}
		#endregion
	
		protected void CreateSphereAt (Chunk c, int blockX, int blockY, int blockZ, int radius, byte metadata)
		{
			
		}
	
		public override string ToString ()
		{
				return "Standard Tree";
		}
}
