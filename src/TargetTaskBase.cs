/*
 * Shared logic for tasks that choose and hold an attack target. Subclasses call check to filter
 * candidates and set the attack target in OnStart. CanContinue keeps the target while it is alive,
 * in range and, if sight is required, seen recently; OnStop clears it. With nearbyOnly set, check
 * also requires a path ending close to the candidate, recomputed only every few checks.
 */
using UnityEngine;

public abstract class TargetTaskBase : AITask
{
	protected float maxXZDistance;

	private bool shouldCheckSight;

	private bool nearbyOnly;

	/// <summary>
	/// 0 means not yet tested, 1 means reachable and 2 means unreachable.
	/// </summary>
	private int targetSearchStatus;

	private int targetSearchDelay;

	private int targetUnseenTicks;

	public TargetTaskBase(float _v1, bool _v2) : this(_v1, _v2, false)
	{
	}

	public TargetTaskBase(float _v1, bool _v2, bool _v3)
	{
		targetSearchStatus = 0;
		targetSearchDelay = 0;
		targetUnseenTicks = 0;
		maxXZDistance = _v1;
		shouldCheckSight = _v2;
		nearbyOnly = _v3;
	}

	public override bool CanContinue()
	{
		Entity2 target = Entity.GetAttackTarget();
		if (target == null)
		{
			return false;
		}
		if (!target.IsAlive())
		{
			return false;
		}
		// The comparison is squared, so a maxXZDistance of 25 allows up to 625.
		if ((double)Entity.GetDistanceSq(target) > (double)(maxXZDistance * maxXZDistance))
		{
			return false;
		}
		if (shouldCheckSight)
		{
			if (!Entity.CanSee(target))
			{
				// Gives up after more than 600 checks in a row without sight; a single sighting
				// resets the count.
				if (++targetUnseenTicks > 600)
				{
					return false;
				}
			}
			else
			{
				targetUnseenTicks = 0;
			}
		}
		return true;
	}

	public override void OnStart()
	{
		targetSearchStatus = 0;
		targetSearchDelay = 0;
		targetUnseenTicks = 0;
	}

	public override void OnStop()
	{
		Entity.SetAttackTarget(null, 0);
	}

	protected bool check(Entity2 _e, bool _d)
	{
		if (_e == null)
		{
			return false;
		}
		if (_e == Entity)
		{
			return false;
		}
		if (!_e.IsAlive())
		{
			return false;
		}
		EntityMonster monster = Entity as EntityMonster;
		// A tamed monster ignores other tamed monsters and its own owner.
		if (monster != null && monster.IsTamed())
		{
			if (_e is EntityMonster && ((EntityMonster)_e).IsTamed())
			{
				return false;
			}
			if (_e == monster.GetOwner())
			{
				return false;
			}
		}
		Vector3i blockPos = World.WorldToBlockPos(_e.Position);
		if (!Entity.IsWithinHomeDistance(blockPos.x, blockPos.y, blockPos.z))
		{
			return false;
		}
		bool canSee = Entity.CanSee(_e);
		if (shouldCheckSight && !canSee)
		{
			return false;
		}
		if (nearbyOnly)
		{
			// The result is held on the task and reused for whichever candidate is checked until
			// the delay runs out.
			if (--targetSearchDelay <= 0)
			{
				targetSearchStatus = 0;
			}
			if (targetSearchStatus == 0)
			{
				targetSearchStatus = canEasilyReach(_e) ? 1 : 2;
			}
			if (targetSearchStatus == 2)
			{
				return false;
			}
		}
		return true;
	}

	private bool canEasilyReach(Entity2 _target)
	{
		// Sets the delay that check counts down before the next path test.
		targetSearchDelay = 10 + Entity.GetRandom().Next(5);
		NodeCursor path = Entity.GetNavigator().FindPathToEntity(_target);
		if (path == null)
		{
			return false;
		}
		PathNode lastNode = path.GetLastNode();
		if (lastNode == null)
		{
			return false;
		}
		int dx = lastNode.X - GameUtils.FloorToInt(_target.Position.x);
		int dz = lastNode.Z - GameUtils.FloorToInt(_target.Position.z);
		// Lets the path end be at most one block off on each axis: offsets 1 and 1 give 2 and
		// pass, while 2 and 0 give 4 and fail.
		return dx * dx + dz * dz <= 2.3f;
	}
}
