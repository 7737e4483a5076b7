/*
 * While the entity has a revenge target, it picks a random nearby destination and runs there at
 * panic speed until the path is done.
 */
using UnityEngine;

public class FleeTask : AITask
{
	private Vector3 fleeTarget;

	public FleeTask()
	{
		MutexBits = 1;
	}

	public override bool CanStart()
	{
		if (Entity.GetRevengeTarget() == null)
		{
			return false;
		}
		Vector3 target = WanderHelper.FindRandomTarget(Entity, 10, 4);
		// A zero vector means no destination was found.
		if (target.Equals(Vector3.zero))
		{
			return false;
		}
		fleeTarget = target;
		return true;
	}

	public override void OnStart()
	{
		Entity.GetNavigator().NavigateTo(fleeTarget.x, fleeTarget.y, fleeTarget.z, Entity.GetPanicSpeed());
	}

	public override bool CanContinue()
	{
		return !Entity.GetNavigator().IsPathDone();
	}
}
