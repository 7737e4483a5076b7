/// <summary>
/// Keeps the entity bobbing in water or lava by jumping on most updates, after enabling drowning
/// and water pathing on its navigator.
/// </summary>
public class IdleTask : AITask
{
	public IdleTask()
	{
		MutexBits = 4;
	}

	public override void SetOwner(Entity2 _theEntity)
	{
		base.SetOwner(_theEntity);
		Entity.GetNavigator().SetCanDrown(true);
		Entity.GetNavigator().SetPathingInWater(true);
	}

	public override bool CanStart()
	{
		return Entity.IsInWater() || Entity.IsInLava();
	}

	public override void OnUpdate()
	{
		// This gives roughly an 80 percent chance per update.
		if (Entity.GetRandom().NextDouble() < 0.800000011920929)
		{
			Entity.GetJumpHelper().SetJumping();
		}
	}
}
