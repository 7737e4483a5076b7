/*
 * Sends the entity toward the noisy spot it reports and makes it look there. A zero spot means
 * none, so CanStart fails. The task runs while the spot stays exactly the same and requests a path
 * every 10–24 ticks, and OnStop clears the spot, path and look point.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class BehaviorTaskF : AITask
{
	private Vector3 noisePosition;

	private int pathTimer;

	public BehaviorTaskF()
	{
		noisePosition = Vector3.zero;
		MutexBits = 3;
	}

	public override bool CanStart()
	{
		noisePosition = Entity.GetNoisySpot();
		return noisePosition != Vector3.zero;
	}

	public override bool CanContinue()
	{
		return Entity.GetNoisySpot().Equals(noisePosition);
	}

	public override void OnStart()
	{
		UpdatePath();
	}

	public override void OnUpdate()
	{
		Entity.SetLookPosition(noisePosition);
		if (Entity.GetNavigator().GetPath() == null || Entity.GetNavigator().GetPath().IsAtEnd())
		{
			// Turns in place only once the path is missing or finished.
			Entity.FaceTowards(noisePosition.x, noisePosition.y, noisePosition.z, 30f, 0f);
		}
		if (--pathTimer <= 0)
		{
			UpdatePath();
		}
	}

	private void UpdatePath()
	{
		pathTimer = 10 + Entity.GetRandom().Next(15);
		PathFinderThread.Instance.FindPath(Entity, noisePosition, Entity.GetApproachSpeed(), this);
	}

	public override void OnStop()
	{
		noisePosition = Vector3.zero;
		Entity.GetNavigator().ClearPath();
		Entity.SetLookPosition(Vector3.zero);
	}

	public virtual string Describe()
	{
		return string.Concat(new object[]
		{
			ToString(),
			": ",
			noisePosition
		});
	}
}
