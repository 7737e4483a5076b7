/*
 * Picks random block positions near an entity, optionally within the half-plane toward or away
 * from a point. Every public method ends in FindPosition. It tries up to ten random offsets,
 * respects the home area when the entity is near it, and returns Vector3.zero when all tries fail.
 */
using System;
using UnityEngine;

public class WanderHelper
{
	public WanderHelper()
	{
	}

	public static Vector3 FindRandomPosition(Entity2 _entity, int _xd, int _zd)
	{
		// The second count is passed on as the vertical range.
		return FindPosition(_entity, _xd, _zd, Vector3.zero);
	}

	public static Vector3 FindPositionTowards(Entity2 _entity, int xzd, int _yd, Vector3 _vec)
	{
		Vector3 vec = _vec - _entity.GetPosition();
		return FindPosition(_entity, xzd, _yd, vec);
	}

	public static Vector3 FindPositionAway(Entity2 _entity, int _xzd, int _yd, Vector3 _vec)
	{
		Vector3 vec = _entity.GetPosition() - _vec;
		return FindPosition(_entity, _xzd, _yd, vec);
	}

	public static Vector3 FindRandomTarget(Entity2 _entity, int _xd, int _zd)
	{
		return FindRandomPosition(_entity, _xd, _zd);
	}

	public static Vector3 FindRandomTargetTowards(Entity2 _entity, int _xzd, int _yd, Vector3 _vec)
	{
		return FindPositionTowards(_entity, _xzd, _yd, _vec);
	}

	public static Vector3 FindRandomTargetAwayFrom(Entity2 _entity, int _xzd, int _yd, Vector3 _vec)
	{
		return FindPositionAway(_entity, _xzd, _yd, _vec);
	}

	private static Vector3 FindPosition(Entity2 entity, int horizontalRange, int verticalRange, Vector3 direction)
	{
		System.Random random = entity.GetRandom();
		bool flag = false;
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		bool flag2;
		if (!entity.HasHomeArea())
		{
			flag2 = false;
		}
		else
		{
			// The home limit applies only near home: with a home radius of 16 and range 10, a
			// distance of 20 gives 24 < 26 and turns it on.
			double num4 = entity.GetHomePosition().DistanceTo(GameUtils.Fastfloor(entity.position.x), GameUtils.Fastfloor(entity.position.y), GameUtils.Fastfloor(entity.position.z)) + 4.0;
			// When flag2 is set, every pick must also pass IsWithinHomeDistance.
			flag2 = (num4 < (double)((float)entity.GetMaximumHomeDistance() + (float)horizontalRange));
		}
		for (int i = 0; i < 10; i++)
		{
			// Next(2r) - r spans -r to r-1, e.g. -10 to 9 for range 10; a range of 0 always gives
			// 0.
			int num5 = random.Next(2 * horizontalRange) - horizontalRange;
			int num6 = random.Next(2 * verticalRange) - verticalRange;
			int num7 = random.Next(2 * horizontalRange) - horizontalRange;
			// A negative dot product with the direction puts the pick behind it, and each rejected
			// pick still uses up one of the ten tries.
			if (direction != Vector3.zero && (double)num5 * direction.x + (double)num7 * direction.z < 0.0)
			{
				continue;
			}
			num5 += GameUtils.Fastfloor(entity.position.x);
			num6 += GameUtils.Fastfloor(entity.position.y);
			num7 += GameUtils.Fastfloor(entity.position.z);
			if (flag2 && !entity.IsWithinHomeDistance(num5, num6, num7))
			{
				continue;
			}
			num = num5;
			num2 = num6;
			num3 = num7;
			flag = true;
			break;
		}
		if (flag)
		{
			return new Vector3((float)num, (float)num2, (float)num3);
		}
		return Vector3.zero;
	}
}
