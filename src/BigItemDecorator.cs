/*
 * A decoration that reserves an 8 by 30 by 8 block footprint but never places anything, because
 * Decorate always returns false.
 */
using System;
using UnityEngine;

public class BigItemDecorator : Decoration
{
		public BigItemDecorator (World worldData, WorldBiomeProvider biomeprovider) : base (worldData, biomeprovider)
		{
				
		}
	
		public override Vector3i BlockSize {
				get { return new Vector3i (8, 30, 8); }
		}
	
		public override bool Decorate (Chunk chunk, Vector3i localBlockPosition, System.Random random)
		{
				return false;
		}
}
