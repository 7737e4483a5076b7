/*
 * A 1 by 1 by 1 decoration labelled TopSoil whose Decorate changes nothing and always returns
 * false.
 */
using System;
using UnityEngine;

public class TopSoilDecorator : Decoration
{
		public TopSoilDecorator (World worldData, WorldBiomeProvider biomeprovider) : base (worldData, biomeprovider)
		{
			
		}
	
		public override bool Decorate (Chunk chunk, Vector3i localBlockPosition, System.Random random)
		{
				return false;
		}
	
		public override Vector3i BlockSize {
				get { return new Vector3i (1, 1, 1); }
		}
	
		public override string ToString ()
		{
				return "TopSoil";
		}
}
