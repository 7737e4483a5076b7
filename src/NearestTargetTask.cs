/*
 * Picks the nearest valid target of the configured type within 25 blocks and makes it the attack
 * target. For players it asks the world for the closest one. For other types it sorts nearby
 * entities by distance and keeps the first that passes check, which here requires line of sight.
 */
using System;
using System.Collections.Generic;

public class NearestTargetTask : TargetTaskBase
{
	private Entity2 target;

	private Type targetClass;

	private int targetChance;

	private DistanceComparer sorter;

	public NearestTargetTask() : base(25f, true, false)
	{
		targetChance = 0;
		MutexBits = 1;
	}

	public override void SetOwner(Entity2 _theEntity)
	{
		base.SetOwner(_theEntity);
		sorter = new DistanceComparer(this, _theEntity);
	}

	public override void OnReceiveMessage(string _par1)
	{
		targetClass = Type.GetType(_par1);
	}

	public override bool CanStart()
	{
		// With targetChance 0 the random gate is skipped; a value N lets about one call in N
		// proceed.
		if (targetChance > 0 && Entity.GetRandom().Next(targetChance) != 0)
		{
			return false;
		}
		if (targetClass == typeof(EntityPlayer))
		{
			EntityPlayer player = Entity.world.GetClosestPlayer(Entity, maxXZDistance);
			if (check(player, false))
			{
				target = player;
				return true;
			}
			return false;
		}
		// Searches a box grown by 25 horizontally and 4 vertically.
		List<Entity> entities = Entity.world.GetEntitiesInBounds(targetClass, BoundsUtil.Expand(Entity.boundingBox, maxXZDistance, 4f, maxXZDistance));
		entities.Sort(sorter);
		Entity2 candidate = null;
		foreach (Entity e in entities)
		{
			Entity2 other = (Entity2)e;
			if (check(other, false))
			{
				candidate = other;
				break;
			}
		}
		target = candidate;
		return candidate != null;
	}

	public override void OnStart()
	{
		Entity.SetAttackTarget(target, 200);
		// base.OnStart resets the sight and reach counters.
		base.OnStart();
	}
}
