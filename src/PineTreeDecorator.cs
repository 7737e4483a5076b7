/*
 * A tree decorator with a 6 by 18 by 6 footprint that never plants anything.
 */
using System;
using UnityEngine;

public class PineTreeDecorator : TreeDecoratorBase
{
		public PineTreeDecorator (World worldData, WorldBiomeProvider biomeprovider) : base (worldData, biomeprovider)
		{
			
		}
	
		public override Vector3i BlockSize {
				get { return new Vector3i (6, 18, 6); }
		}
	
		protected override int getTreeProbability (WorldBiomeProvider.Biome biome)
		{
			
				// The base check needs a random draw below this value, and a draw of 0 or more is
				// never below 0, so every site is rejected.
				return 0;
		}
	
		protected override void CreateDecorationAt (Chunk c, int blockX, int blockY, int blockZ, System.Random random)
		{	
		
		}


}
