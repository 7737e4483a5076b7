/*
 * A decoration with a 4 by 6 by 4 footprint whose Decorate places nothing and always returns
 * false.
 */
using System;
using UnityEngine;

public class JagerStandDecorator : Decoration
{
		/// <summary>
		/// This field hides the base class's m_CurrentBiome with a separate one, and nothing in
		/// this class reads or writes it.
		/// </summary>
		new protected WorldBiomeProvider.Biome m_CurrentBiome;
	
		public JagerStandDecorator (World worldData, WorldBiomeProvider biomeprovider) : base (worldData, biomeprovider)
		{
			
		}
	
		#region implemented abstract members of Decoration
		public override Vector3i BlockSize {
				get { return new Vector3i (4, 6, 4); }
		}
	
		public override bool Decorate (Chunk chunk, Vector3i localBlockPosition, System.Random random)
		{
				return false;
		}
		#endregion
}
