/*
 * Targets whoever last hurt the entity, if that attacker belongs to another faction. When a type
 * name was sent, the attacker must also be an instance of that type. On start it makes the
 * attacker the attack target and briefly widens the view angle to a full circle. When alertOthers
 * is set, it also gives the same target to nearby entities of its own type. The inherited
 * CanContinue and OnStop decide how long the target is kept and clear it afterwards.
 */
using System;
using System.Collections.Generic;

public class AlertTargetTask : TargetTaskBase
{
	private bool alertOthers;

	private Type targetClass;

	private float savedViewAngle;

	private int viewAngleRestoreTicks;

	public AlertTargetTask() : base(16f, false)
	{
		alertOthers = false;
		MutexBits = 1;
	}

	public override void OnReceiveMessage(string _par1)
	{
		// Type.GetType returns null for an unknown name, and a null targetClass makes CanStart
		// accept an attacker of any type.
		targetClass = Type.GetType(_par1);
	}

	public override bool CanStart()
	{
		Entity2 revengeTarget = Entity.GetRevengeTarget();
		if (revengeTarget != null && revengeTarget.factionId != Entity.factionId)
		{
			if (targetClass == null || targetClass.IsInstanceOfType(revengeTarget))
			{
				return check(revengeTarget, true);
			}
		}
		return false;
	}

	public override bool CanContinue()
	{
		// Ends the task once the revenge target differs from the current attack target, for
		// example after a hit from a second attacker.
		if (Entity.GetRevengeTarget() != null && Entity.GetAttackTarget() != Entity.GetRevengeTarget())
		{
			return false;
		}
		return base.CanContinue();
	}

	public override void OnStop()
	{
		base.OnStop();
		restoreViewAngle();
	}

	private void restoreViewAngle()
	{
		// Zeroing the saved angle after restoring means OnStop and the countdown never restore it
		// twice.
		if (savedViewAngle > 0f)
		{
			Entity.SetMaxViewAngle(savedViewAngle);
			savedViewAngle = 0f;
			viewAngleRestoreTicks = 0;
		}
	}

	public override void OnStart()
	{
		Entity.SetAttackTarget(Entity.GetRevengeTarget(), 400);
		savedViewAngle = Entity.GetMaxViewAngle();
		Entity.SetMaxViewAngle(360f);
		viewAngleRestoreTicks = 60;
		if (alertOthers)
		{
			// The search box is a one-block cube at the entity, grown by maxXZDistance (16)
			// horizontally and 4 vertically; only neighbours with no attack target are recruited.
			List<Entity> entities = Entity.world.GetEntitiesInBounds(Entity.GetType(), BoundsUtil.Expand(BoundsUtil.FromMinMax(Entity.Position.x, Entity.Position.y, Entity.Position.z, Entity.Position.x + 1f, Entity.Position.y + 1f, Entity.Position.z + 1f), maxXZDistance, 4f, maxXZDistance));
			foreach (Entity e in entities)
			{
				Entity2 other = (Entity2)e;
				if (Entity != other && other.GetAttackTarget() == null)
				{
					other.SetAttackTarget(Entity.GetRevengeTarget(), 60);
				}
			}
		}
		base.OnStart();
	}

	public override void OnUpdate()
	{
		if (viewAngleRestoreTicks > 0)
		{
			viewAngleRestoreTicks--;
			if (viewAngleRestoreTicks == 0)
			{
				restoreViewAngle();
			}
		}
	}
}
