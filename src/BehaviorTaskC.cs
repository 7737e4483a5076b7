/*
 * Lets a stuck entity hit the block between it and its attack target. CanStart requires a target,
 * a missing, finished or sideways-blocked path, no water and no movement input, then probes nearby
 * cells through CanAttackTarget, which fills the angle, offset and block fields. OnUpdate swings
 * with that angle every 25 ticks, and CanContinue keeps the task running through the cooldown.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class BehaviorTaskC : AITask
{
	private int reserved1;

	private int reserved2;

	private int reserved3;

	private float attackAngle;

	private int attackCooldown;

	private BlockValue attackBlockValue;

	private Vector3i attackOffset;

	private int checkDelay;

	public BehaviorTaskC()
	{
		// 8 shares no bit with the 3 set by BehaviorTaskE and BehaviorTaskF.
		MutexBits = 8;
	}

	private static bool IsBlockingBlock(Entity2 entity, int x, int y, int z, out BlockValue blockValue)
	{
		blockValue = entity.world.GetBlock(x, y, z);
		int type = blockValue.type;
		BlockFaceFlag blockFaceFlag = BlockFaceFlags.FrontSidesFromPosition(new Vector3i(x, y, z), entity.GetPosition());
		// A cell blocks only if it holds a nonzero block type whose minimum step height on the
		// faces turned toward the entity exceeds half a block.
		return type > 0 && Block.Blocks[type].GetMinStepHeight(blockValue, blockFaceFlag) > 0.5f;
	}

	public static bool CanAttackTarget(Entity2 theEntity)
	{
		float num;
		Vector3i vector3i;
		BlockValue blockValue;
		return BehaviorTaskC.CanAttackTarget(theEntity, theEntity.YawForTarget(theEntity.GetAttackTarget()), out num, out vector3i, out blockValue);
	}

	/// <summary>
	/// Probes the cell above the entity, then its own cell, then one and two cells toward yawAngle,
	/// each at head level before feet level; the first blocking cell wins and sets all three out
	/// values.
	/// </summary>
	public static bool CanAttackTarget(Entity2 theEntity, float yawAngle, out float attackAngle, out Vector3i attackAddPos, out BlockValue attackBlockValue)
	{
		int num = GameUtils.Fastfloor(theEntity.position.x);
		// Adding 0.5 before flooring rounds the feet height to the nearest block layer, e.g. y 3.6
		// becomes floor(4.1) = 4.
		int num2 = GameUtils.Fastfloor(theEntity.position.y + 0.5f);
		int num3 = GameUtils.Fastfloor(theEntity.position.z);
		attackAddPos = new Vector3i(0, 1, 0);
		bool flag = BehaviorTaskC.IsBlockingBlock(theEntity, num, num2 + 1, num3, out attackBlockValue);
		attackAngle = 0f;
		if (!flag)
		{
			attackAddPos = new Vector3i(0, 0, 0);
			flag = BehaviorTaskC.IsBlockingBlock(theEntity, num, num2, num3, out attackBlockValue);
			attackAngle = -65f;
		}
		if (!flag)
		{
			int num4 = 0;
			int num5 = 0;
			// 0.0175 turns degrees into radians; yaw 0 gives sin 0 and cos -1, negated to a step
			// of (0, +1) along z, while yaw 45 gives about 0.71 on both axes and a diagonal step
			// of (1, 1).
			float num6 = -Mathf.Sin(yawAngle * 0.0175f - 3.1415927f);
			float num7 = -Mathf.Cos(yawAngle * 0.0175f - 3.1415927f);
			// A component above 0.4 becomes a unit step; since sin² + cos² = 1, at least one axis
			// always steps.
			if (Mathf.Abs(num6) > 0.4f)
			{
				num4 = (int)Mathf.Sign(num6);
			}
			if (Mathf.Abs(num7) > 0.4f)
			{
				num5 = (int)Mathf.Sign(num7);
			}
			attackAddPos = new Vector3i(num4, 1, num5);
			flag = BehaviorTaskC.IsBlockingBlock(theEntity, num + num4, num2 + 1, num3 + num5, out attackBlockValue);
			attackAngle = 0f;
			if (!flag)
			{
				attackAddPos = new Vector3i(num4, 0, num5);
				flag = BehaviorTaskC.IsBlockingBlock(theEntity, num + num4, num2, num3 + num5, out attackBlockValue);
				attackAngle = -45f;
			}
			if (!flag)
			{
				attackAddPos = new Vector3i(2 * num4, 1, 2 * num5);
				flag = BehaviorTaskC.IsBlockingBlock(theEntity, num + 2 * num4, num2 + 1, num3 + 2 * num5, out attackBlockValue);
				attackAngle = 0f;
			}
			if (!flag)
			{
				attackAddPos = new Vector3i(2 * num4, 0, 2 * num5);
				flag = BehaviorTaskC.IsBlockingBlock(theEntity, num + 2 * num4, num2, num3 + 2 * num5, out attackBlockValue);
				attackAngle = -45f;
			}
		}
		return flag;
	}

	public override bool CanStart()
	{
		if (Entity.GetAttackTarget() == null)
		{
			return false;
		}
		NodeCursor cursor = Entity.GetNavigator().GetPath();
		// Only acts when stuck: no path, path finished, or isCollidedHorizontally set.
		if (cursor != null && !cursor.IsAtEnd() && !Entity.isCollidedHorizontally)
		{
			return false;
		}
		if (Entity.IsInWater())
		{
			return false;
		}
		// Both moveForward and moveStrafe must be near zero.
		if (Mathf.Abs(Entity.moveForward) > 0.01f || Mathf.Abs(Entity.moveStrafe) > 0.01f)
		{
			return false;
		}
		if (checkDelay > 0)
		{
			checkDelay--;
			return false;
		}
		// After a failed probe the next ten calls return early; success clears the delay so the
		// check runs again on the next call.
		checkDelay = 10;
		float yaw = Entity.YawForTarget(Entity.GetAttackTarget());
		bool flag = BehaviorTaskC.CanAttackTarget(Entity, yaw, out this.attackAngle, out this.attackOffset, out this.attackBlockValue);
		if (flag)
		{
			checkDelay = 0;
			Entity.SeekYaw(yaw, 0.2f, false);
		}
		return flag;
	}

	public override bool CanContinue()
	{
		return this.attackCooldown > 0 || CanStart();
	}

	public override void OnUpdate()
	{
		if (attackCooldown > 0)
		{
			attackCooldown--;
			return;
		}
		// The cooldown restarts before the check below, so a tick skipped because an entity is in
		// reach still waits 25 ticks.
		attackCooldown = 25;
		if (Entity.GetTargetIfAttackedNow() != null)
		{
			return;
		}
		// The probe's angle (0, -45 or -65) goes into attackPitchOffset before the swing.
		Entity.attackPitchOffset = attackAngle;
		Entity.Attack(false);
		Entity.Attack(true);
	}

	public override bool IsPathAcceptable(NodeCursor _path)
	{
		Entity2 target = Entity.GetAttackTarget();
		if (target == null)
		{
			return false;
		}
		// 225 is 15 squared, so a target farther than 15 units rejects every path.
		if (Entity.GetDistanceSq(target) > 225f)
		{
			return false;
		}
		Vector3i blockPosition = target.GetBlockPosition();
		// The path's last node must lie at a squared distance (SqrDistanceTo) of at least 0.5 against the target's block.
		return _path.GetLastNode().SqrDistanceTo(blockPosition.x, blockPosition.y, blockPosition.z) >= 0.5;
	}

	public virtual string Describe()
	{
		return string.Concat(new object[]
		{
			ToString(),
			": (",
			attackOffset.ToString(),
			") ",
			this.attackBlockValue.ToString()
		});
	}
}
