using UnityEngine;

/// <summary>
/// A hit with its details: the entity that caused it, the body part and point it struck and its
/// knockback.
/// </summary>
public class DamageInfo : DamageSource
{
	protected int sourceEntityId;

	protected string bodyPartName;

	protected Vector3 hitPosition;

	protected Vector2 knockback;

	public DamageInfo(EnumDamageSourceType _damageType, int _sourceEntityId, Vector3 _direction, string _bodyPartName, Vector3 _hitPosition, Vector2 _knockback) : base(_damageType, _direction)
	{
		sourceEntityId = _sourceEntityId;
		bodyPartName = _bodyPartName;
		hitPosition = _hitPosition;
		knockback = _knockback;
	}

	public override string GetBodyPartName()
	{
		return bodyPartName;
	}

	public override Vector3 GetHitPosition()
	{
		return hitPosition;
	}

	public override Vector2 GetKnockback()
	{
		return knockback;
	}

	public override int GetEntityId()
	{
		return sourceEntityId;
	}
}
