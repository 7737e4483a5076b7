/*
 * Holds a Prefab and an integer placement count, both stored as given by the constructor.
 */
using UnityEngine;

public class PrefabModelDecorator
{	
		public Prefab prefab;
		public int iPlaceCount;

		public PrefabModelDecorator (Prefab _prefab, int _iPlaceCount)
		{
				prefab = _prefab;
				iPlaceCount = _iPlaceCount;
		}
}
