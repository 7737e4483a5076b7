/*
 * Walks the entity back toward its home position when it has strayed beyond the home distance.
 * CanStart chooses a random spot toward home and OnStart requests a route from the path finder
 * thread. The task lasts until the navigator is ready for a new path.
 */
using UnityEngine;

public class WanderTask : AITask
{
	private Vector3 targetPosition;

	private float range;

	public WanderTask()
	{
		MutexBits = 1;
	}

	public override void OnReceiveMessage(string _iRange)
	{
		range = int.Parse(_iRange);
	}

	public override bool CanStart()
	{
		if (Entity.IsWithinHomeDistanceCurrentPosition())
		{
			return false;
		}
		BlockPosition home = Entity.GetHomePosition();
		Vector3 target = WanderHelper.FindRandomTargetTowards(Entity, Entity.GetMaximumHomeDistance(), 7, home.Position.ToVector3());
		// A zero vector from the helper means no spot was found.
		if (target.Equals(Vector3.zero))
		{
			return false;
		}
		targetPosition = target;
		return true;
	}

	public override bool CanContinue()
	{
		return !Entity.GetNavigator().IsReadyForNewPath();
	}

	public override void OnStart()
	{
		PathFinderThread.Instance.FindPath(Entity, targetPosition, Entity.GetWanderSpeed(), this);
	}
}
