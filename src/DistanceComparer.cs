/*
 * Orders entities nearest first by squared distance from one fixed entity, for sorting target
 * candidates.
 */
using System.Collections.Generic;

public class DistanceComparer : IComparer<Entity>
{
	private Entity theEntity;

	public DistanceComparer(NearestTargetTask _eai, Entity _entity)
	{
		theEntity = _entity;
	}

	private int compareDistance(Entity _first, Entity _second)
	{
		float firstDistance = theEntity.GetDistanceSq(_first);
		float secondDistance = theEntity.GetDistanceSq(_second);
		if (firstDistance < secondDistance)
		{
			return -1;
		}
		// Equal distances return 0, and List.Sort does not keep ties in their original order.
		return firstDistance <= secondDistance ? 0 : 1;
	}

	public int Compare(Entity _obj1, Entity _obj2)
	{
		return compareDistance(_obj1, _obj2);
	}
}
