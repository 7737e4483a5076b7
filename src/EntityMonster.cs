using UnityEngine;

public abstract class EntityMonster : LivingEntityBase
{
	protected EntityMonster()
	{
	}

	/// <summary>
	/// Always reports no target, matching GetTarget returning null.
	/// </summary>
	public bool HasTarget()
	{
		return false;
	}

	public Entity2 GetTarget()
	{
		return null;
	}

	/// <summary>
	/// The entity that tamed this monster; none tames it here, so it stays wild.
	/// </summary>
	protected Entity2 owner;

	public bool IsTamed()
	{
		return owner != null;
	}

	public Entity2 GetOwner()
	{
		return owner;
	}
}
