/*
 * Now and then walks to a random nearby spot at wander speed while a player has been close
 * recently, asking the path finder thread for the route.
 */
using UnityEngine;

public class RandomWanderTask : AITask
{
	private Vector3 targetPosition;

	public RandomWanderTask()
	{
		MutexBits = 1;
	}

	public override bool CanStart()
	{
		// Stops wandering once 111 or more ticks pass with no adjacent player; otherwise about one
		// check in 100 proceeds.
		if (Entity.GetTicksNoPlayerAdjacent() >= 111)
		{
			return false;
		}
		if (Entity.GetRandom().Next(100) != 0)
		{
			return false;
		}
		Vector3 target = WanderHelper.FindRandomTarget(Entity, 10, 7);
		if (target.Equals(Vector3.zero))
		{
			return false;
		}
		targetPosition = target;
		return true;
	}

	public override bool CanContinue()
	{
		// Keeps running until the navigator is ready for a new path.
		return !Entity.GetNavigator().IsReadyForNewPath();
	}

	public override void OnStart()
	{
		PathFinderThread.Instance.FindPath(Entity, targetPosition, Entity.GetWanderSpeed(), this);
	}
}
