/*
 * Runs from a visible threat to a random spot farther from it, at panic speed while near. The
 * threat is the closest player within 16 blocks when the configured type is EntityPlayer.
 * Otherwise it is the first entity of that type found in range. CanStart computes the path,
 * OnStart hands it to the navigator, and OnUpdate adjusts speed until the path is done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HideTask : AITask
{
	private Entity2 threat;

	private float searchDistance;

	private NodeCursor path;

	private Type targetClass;

	public HideTask()
	{
		searchDistance = 16f;
		MutexBits = 1;
	}

	public override void OnReceiveMessage(string _par1)
	{
		targetClass = Type.GetType(_par1);
	}

	public override bool CanStart()
	{
		if (targetClass == typeof(EntityPlayer))
		{
			threat = Entity.world.GetClosestPlayer(Entity, searchDistance);
			if (threat == null)
			{
				return false;
			}
		}
		else
		{
			List<Entity> entities = Entity.world.GetEntitiesInBounds(targetClass, BoundsUtil.Expand(Entity.boundingBox, searchDistance, 3f, searchDistance));
			if (entities.Count == 0)
			{
				return false;
			}
			// Takes the list's first element, which is not necessarily the nearest.
			threat = (Entity2)entities[0];
		}
		if (!Entity.CanSee(threat))
		{
			return false;
		}
		Vector3 hidePosition = WanderHelper.FindRandomTargetAwayFrom(Entity, 40, 7, threat.Position);
		if (hidePosition.Equals(Vector3.zero))
		{
			return false;
		}
		// Rejects a spot that is closer to the threat than the entity already is.
		if (threat.GetDistanceSq(hidePosition) < threat.GetDistanceSq(Entity))
		{
			return false;
		}
		path = Entity.GetNavigator().FindPath(hidePosition.x, hidePosition.y, hidePosition.z);
		if (path == null)
		{
			return false;
		}
		// The path must end at the chosen spot, not short of it.
		return path.MatchesLastNode(hidePosition);
	}

	public override bool CanContinue()
	{
		return !Entity.GetNavigator().IsPathDone();
	}

	public override void OnStart()
	{
		Entity.GetNavigator().SetPath(path, Entity.GetPanicSpeed());
	}

	public override void OnStop()
	{
		threat = null;
	}

	public override void OnUpdate()
	{
		// 256 is 16 squared, matching the search distance.
		if (Entity.GetDistanceSq(threat) < 256f)
		{
			Entity.GetNavigator().SetSpeed(Entity.GetPanicSpeed());
		}
		else
		{
			Entity.GetNavigator().SetSpeed(Entity.GetWanderSpeed());
		}
	}
}
