/*
 * Chases the entity's attack target and strikes it in melee. CanStart can filter targets by a type
 * named through OnReceiveMessage and throttles starts with pathTimer. OnStart, and then OnUpdate
 * every 10–24 ticks, request a path to one unit above the target, and OnUpdate attacks once the
 * held item's range reaches it. CanContinue follows either path progress or the home radius, as
 * chosen by the constructor flag.
 */
using System;
using UnityEngine;

public class BehaviorTaskE : AITask
{
	private Entity2 target;

	private int attackTimeout = 0;

	private bool checkWithinRange;

	private Type targetClass;

	private int pathTimer;

	private bool canSeeTarget;

	public BehaviorTaskE()
		: this(false)
	{
	}

	public BehaviorTaskE(bool par3)
	{
		checkWithinRange = par3;
		MutexBits = 3;
	}

	public override void OnReceiveMessage(string _className)
	{
		// Type.GetType returns null for an unknown name, which leaves targets unfiltered.
		targetClass = Type.GetType(_className);
	}

	public override bool CanStart()
	{
		target = Entity.GetAttackTarget();
		if (target == null)
		{
			return false;
		}
		if (targetClass != null && !targetClass.IsAssignableFrom(target.GetType()))
		{
			return false;
		}
		// Starts at once when IsPathDone holds, otherwise only after pathTimer runs out; the timer is then
		// reset to 10–29 ticks.
		if (Entity.GetNavigator().IsPathDone() || --pathTimer < 0)
		{
			pathTimer = 10 + Entity.GetRandom().Next(20);
			return true;
		}
		return false;
	}

	public override bool CanContinue()
	{
		target = Entity.GetAttackTarget();
		if (target == null)
		{
			return false;
		}
		if (!target.IsAlive())
		{
			return false;
		}
		if (!checkWithinRange)
		{
			return !Entity.GetNavigator().IsPathDone();
		}
		return Entity.IsWithinHomeDistance(GameUtils.Fastfloor(target.position.x), GameUtils.Fastfloor(target.position.y), GameUtils.Fastfloor(target.position.z));
	}

	public override void OnStart()
	{
		PathFinderThread.Instance.FindPath(Entity, target.GetPosition() + Vector3.up, Entity.GetApproachSpeed(), this);
		// Zeroing the timer makes the first OnUpdate request a fresh path at once.
		pathTimer = 0;
	}

	public override void OnStop()
	{
		target = null;
		Entity.GetNavigator().ClearPath();
	}

	public override void OnUpdate()
	{
		if (target == null)
		{
			return;
		}
		if (--pathTimer <= 0)
		{
			pathTimer = 10 + Entity.GetRandom().Next(15);
			PathFinderThread.Instance.FindPath(Entity, target.GetPosition() + Vector3.up, Entity.GetApproachSpeed(), this);
		}
		if (Entity.Climbing)
		{
			return;
		}
		canSeeTarget = Entity.CanSee(target);
		bool flag = false;
		if (Entity.GetNavigator().GetPath() == null || Entity.GetNavigator().GetPath().IsAtEnd())
		{
			flag = true;
		}
		// Range is measured to the target's feet point; with a range of 2 the squared distance
		// must be 4 or less.
		if (Entity.inventory.holdingItem.AttackAction != null && (float)Entity.GetDistanceSq(new Vector3(target.position.x, target.boundingBox.min.y, target.position.z)) <= Entity.inventory.holdingItem.AttackAction.Range * Entity.inventory.holdingItem.AttackAction.Range)
		{
			Entity.SetLookPosition(canSeeTarget ? target.getHeadPosition() : Vector3.zero);
			Entity.FaceTowards(target, 30f, 30f);
			attackTimeout = GameUtils.Max(attackTimeout - 1, 0);
			if (attackTimeout > 0)
			{
				return;
			}
			Entity targetIfAttackedNow = Entity.GetTargetIfAttackedNow();
			// Swings only when the entity that would be hit right now is the target itself.
			if (targetIfAttackedNow != target)
			{
				return;
			}
			// The timeout is set only when Attack(false) succeeds, and it counts down only while
			// the target is in range.
			if (Entity.Attack(false))
			{
				attackTimeout = Entity.GetAttackTimeoutTicks();
				Entity.Attack(true);
			}
			return;
		}
		// When the path has ended and BehaviorTaskC finds a block in the way, the look point is
		// cleared even if the target is visible.
		canSeeTarget = (canSeeTarget && (!flag || !BehaviorTaskC.CanAttackTarget(Entity)));
		Entity.SetLookPosition(canSeeTarget ? target.getHeadPosition() : Vector3.zero);
	}

	public virtual string Describe()
	{
		return string.Concat(new object[]
		{
			ToString(),
			": ",
			(target != null) ? target.EntityName : "null",
			" see: ",
			canSeeTarget ? "Y" : "N"
		});
	}
}
