/*
 * Runs a timed attack burst against the current attack target when it is visible and between 4 and
 * 25 blocks away. CanStart first counts down a cooldown. OnStart arms a timeout, which OnUpdate
 * decrements while attacking or using the held item. OnStop sets a fresh random cooldown.
 */
using UnityEngine;

public class AttackTask : AITask
{
	private Entity2 target;

	private int attackCooldown;

	private int itemActionType;

	private bool canSeeTarget;

	private int attackTimeout;

	private int attackPeriodMax;

	public AttackTask()
	{
		attackCooldown = 60;
		// 11 is binary 1011, so it shares bit 1 with the tasks here that set 1 but not bit 4 set
		// by IdleTask.
		MutexBits = 11;
		attackPeriodMax = 20;
	}

	public override void OnReceiveMessage(string _itemActionType)
	{
		itemActionType = int.Parse(_itemActionType);
	}

	public override void OnReceiveNotice(string _attackPeriodMax)
	{
		// Converts seconds to ticks, so 2 becomes 2 * TicksPerSecond.
		attackPeriodMax = int.Parse(_attackPeriodMax) * GameConstants.TicksPerSecond;
	}

	private bool isInRange(float _distanceSq)
	{
		// Bounds are squared: 16 and 625 are distances of 4 and 25.
		return _distanceSq > 16f && _distanceSq < 625f;
	}

	public override bool CanStart()
	{
		if (attackCooldown > 0)
		{
			attackCooldown--;
			return false;
		}
		if (!Entity.IsAttackValid())
		{
			return false;
		}
		target = Entity.GetAttackTarget();
		if (target == null)
		{
			return false;
		}
		float distanceSq = target.GetDistanceSq(Entity);
		if (!isInRange(distanceSq))
		{
			return false;
		}
		canSeeTarget = Entity.CanSee(target);
		return canSeeTarget;
	}

	public override bool CanContinue()
	{
		return attackTimeout > 0 && !(Entity.hasBeenAttackedTime > 0);
	}

	public override void OnStart()
	{
		attackTimeout = attackPeriodMax;
	}

	public override void OnUpdate()
	{
		attackTimeout--;
		// With the default 20, the entity faces the target while the timeout is above 10, the
		// first half of the burst.
		if (attackTimeout > attackPeriodMax * 0.5f && Entity.IsInFrontOfMe(target.getHeadPosition()))
		{
			Entity.SetLookPosition(target.getHeadPosition());
		}
		if (itemActionType == 0)
		{
			Entity.Attack(attackTimeout == 0);
		}
		else
		{
			Entity.Use(attackTimeout == 0);
		}
	}

	public override void OnStop()
	{
		target = null;
		attackTimeout = 0;
		// Unity's integer Random.Range excludes its maximum, so the cooldown is 50 to 79 checks.
		attackCooldown = 30 + Random.Range(20, 50);
		if (itemActionType == 0)
		{
			Entity.Attack(true);
		}
		else
		{
			Entity.Use(true);
		}
	}

	public virtual string GetDebugInfo()
	{
		bool inAttackRange = target != null ? isInRange(target.GetDistanceSq(Entity)) : false;
		return base.ToString() + ": " + (target != null ? target.EntityName : "null") + " see: " + (canSeeTarget ? "Y" : "N") + " range=" + (inAttackRange ? "Y" : "N");
	}
}
