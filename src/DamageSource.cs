using UnityEngine;

/// <summary>
/// A hit's kind and push direction; armour may be told to let it through.
/// </summary>
public class DamageSource
{
	protected EnumDamageSourceType damageType;

	protected Vector3 direction;

	protected bool bIgnoreArmor;

	public DamageSource(EnumDamageSourceType _damageType, Vector3 _direction)
	{
		damageType = _damageType;
		direction = _direction;
	}

	public EnumDamageSourceType GetDamageType()
	{
		return damageType;
	}

	public Vector3 GetDirection()
	{
		return direction;
	}

	public void SetIgnoreArmor(bool _bIgnoreArmor)
	{
		bIgnoreArmor = _bIgnoreArmor;
	}

	protected bool bIgnoreConsecutiveDamages;

	public EnumDamageSourceType GetName()
	{
		return GetDamageType();
	}

	public Vector3 GetSourcePosition()
	{
		return GetDirection();
	}

	public string GetSourceName()
	{
		return GetBodyPartName();
	}

	public virtual Vector2 GetKnockback()
	{
		return Vector2.zero;
	}

	public bool IsIgnoreConsecutiveDamages()
	{
		return bIgnoreConsecutiveDamages;
	}

	public void SetIgnoreConsecutiveDamages(bool _b)
	{
		bIgnoreConsecutiveDamages = _b;
	}

	public virtual string GetBodyPartName()
	{
		return null;
	}

	public virtual Vector3 GetHitPosition()
	{
		return Vector3.zero;
	}

	/// <summary>
	/// The entity that dealt the hit, or -1.
	/// </summary>
	public virtual int GetEntityId()
	{
		return -1;
	}
}
