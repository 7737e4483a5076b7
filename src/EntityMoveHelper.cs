/*
 * Steers an entity toward a goal set by SetGoal or SetGoalPoint. Each UpdateMovement call uses up
 * the goal: it clears isMoving, turns the entity, sets its speed and may request a jump through
 * the jump helper. A caller must therefore set a goal again on every tick to keep the entity
 * moving.
 */
using System;
using UnityEngine;
public class EntityMoveHelper
{
	private Entity2 entity;
	private Vector3 goal;
	private float speed;
	private bool isMoving;
	private bool isOnTop;
	private bool needsJump;
	private bool faceTowardGoal;
	private float goalYaw;
	
	public EntityMoveHelper(Entity2 _entity)
	{
		this.isMoving = false;
		this.entity = _entity;
		this.goal = _entity.position;
	}
	
	public bool IsMoving()
	{
		return this.isMoving;
	}
	
	public void SetGoal(float _x, float _y, float _z, float _speed)
	{
		this.goal = new Vector3(_x, _y, _z);
		this.speed = _speed;
		this.isOnTop = false;
		this.faceTowardGoal = true;
		this.isMoving = true;
	}
	
	public void SetGoalPoint(PathNode point, float _speed)
	{
		this.goal = point.GetWorldPosition(this.entity);
		this.needsJump = (point.Offset.y > this.entity.stepHeight);
		this.speed = _speed;
		this.isOnTop = point.IsOnTop;
		// At open points the entity turns to the yaw stored in the point's weight instead of
		// facing the goal.
		this.faceTowardGoal = !point.IsOpen;
		this.goalYaw = point.Weight;
		this.isMoving = true;
	}
	
	public void UpdateMovement()
	{
		this.entity.SetMoveForward(0f);
		if (!this.isMoving)
		{
			return;
		}
		this.isMoving = false;
		// Feet level as a whole block, taken from the bottom of the bounding box rounded to the
		// nearest block.
		int num = GameUtils.Floor(this.entity.boundingBox.min.y + 0.5);
		double num2 = (double)(this.goal.x - this.entity.position.x);
		double num3 = (double)(this.goal.z - this.entity.position.z);
		double num4 = (double)this.goal.y - (double)num;
		double num5 = num2 * num2 + num4 * num4 + num3 * num3;
		// Skips steering when within about 0.003 of the goal, that is, a squared distance under
		// 1e-5.
		if (num5 < 9.999999747378752E-06)
		{
			return;
		}
		if (this.faceTowardGoal)
		{
			// Yaw in degrees: a goal straight along +z gives 0, and one along +x gives 90.
			float num6 = (float)(-Math.Atan2(num3, num2) * 180.0 / 3.1415926535897931) + 90f;
			this.entity.SeekYaw(num6, 0.1f / this.speed, false);
		}
		else
		{
			this.entity.SeekYaw(this.goalYaw, 0.1f / this.speed, false);
		}
		// Speed drops to 0 while hasBeenAttackedTime is positive.
		this.entity.SetMoveSpeed((this.entity.hasBeenAttackedTime <= 0) ? this.speed : 0f, this.isOnTop);
		double num7 = num2 * num2 + num3 * num3;
		// Jumping is considered only near the goal horizontally (squared distance under 1.05) and
		// when the goal is higher than one step.
		if (!this.isOnTop && num4 > this.entity.stepHeight && num7 < 1.05 && this.entity.CanEntityJump())
		{
			Vector3i vector3i = new Vector3i(GameUtils.Floor(this.goal.x), GameUtils.Floor(this.goal.y - 1f), GameUtils.Floor(this.goal.z));
			BlockValue block = this.entity.world.GetBlock(vector3i.x, vector3i.y, vector3i.z);
			Block block2 = Block.Blocks[block.type];
			float num8 = block2.GetMinStepHeight(vector3i, block, this.entity.GetPosition());
			// Jumps if the block under the goal, or the height left above it, exceeds the step
			// height.
			bool flag = num8 > this.entity.stepHeight;
			flag = (flag || num4 - (double)num8 > this.entity.stepHeight);
			if (this.needsJump || flag)
			{
				this.entity.GetJumpHelper().SetJumping();
			}
		}
	}
}
