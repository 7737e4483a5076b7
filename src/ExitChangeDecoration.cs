/*
 * A decoration with an empty footprint that changes no blocks and reports success at random.
 */
using System;
using UnityEngine;

public class ExitChangeDecoration : Decoration
{
		public ExitChangeDecoration (World worldData, WorldBiomeProvider biomeprovider) : base (worldData, biomeprovider)
		{	
		
		}
		
		public override Vector3i BlockSize {
				get { return new Vector3i (0, 0, 0); }
		}
	
		public override bool Decorate (Chunk chunk, Vector3i localBlockPosition, System.Random random)
		{
				// Next(0, 100) yields 0 to 99, so the draws 0 to 29 succeed, which is 30 of the
				// 100 outcomes.
				if (random.Next (0, 100) < 30) {
						return true;
				}
	
				return false;
		}

}
