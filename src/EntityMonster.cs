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
}
