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

	public bool IsIgnoreArmor()
	{
		return bIgnoreArmor;
	}
}
