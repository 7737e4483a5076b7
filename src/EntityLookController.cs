/*
 * Turns look targets into a look position handed to the entity or its avatar controller, and eases
 * head yaw back toward zero.
 */
using UnityEngine;
public class EntityLookController
{
	private Entity2 entity;
	private Vector3 lookPosition;
	
	public EntityLookController(Entity2 _e)
	{
		this.entity = _e;
	}
	
	public void SetLookTarget(Entity _entity, float _maxYawRot, float _maxPitchRot)
	{
		this.lookPosition = new Vector3(_entity.position.x, 0f, _entity.position.z);
		if (_entity is Entity2)
		{
			// Entity2 targets are looked at their eye height; other entities at the vertical
			// middle of their bounds.
			this.lookPosition.y = _entity.position.y + ((Entity2)_entity).GetEyeHeight();
		}
		else
		{
			this.lookPosition.y = (_entity.boundingBox.min.y + _entity.boundingBox.max.y) / 2f;
		}
		this.entity.SetLookPosition(this.lookPosition);
	}
	
	public void SetLookAt(float _x, float _y, float _z, float _maxYawRot, float _maxPitchRot)
	{
		this.lookPosition = new Vector3(_x, _y, _z);
		this.entity.avatarController.SetLookPosition(this.lookPosition);
	}
	
	public void DecayHeadTurn()
	{
		// Moves head yaw one degree per call toward zero and stops once it is within ±1.
		if (this.entity.headYaw > 1f)
		{
			this.entity.headYaw -= 1f;
		}
		else if (this.entity.headYaw < -1f)
		{
			this.entity.headYaw += 1f;
		}
	}
	
	private float UpdateRotation(float _current, float _target, float _maxDelta)
	{
		float num = _target - _current;
		// Wraps the difference into [-180, 180) and then clamps it. With current 170 and target
		// -170, the difference -340 wraps to 20, is clamped to 10 by a max of 10, and the result
		// is 180.
		for (; num < -180f; num += 360f)
		{
		}
		for (; num >= 180f; num -= 360f)
		{
		}
		if (num > _maxDelta)
		{
			num = _maxDelta;
		}
		if (num < -_maxDelta)
		{
			num = -_maxDelta;
		}
		return _current + num;
	}
}
