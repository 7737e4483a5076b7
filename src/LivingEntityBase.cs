/*
 * An abstract Entity2 subclass with only a protected constructor.
 */
using UnityEngine;

public abstract class LivingEntityBase : Entity2
{
	protected LivingEntityBase()
	{
	}
}
