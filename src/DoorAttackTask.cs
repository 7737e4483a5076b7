/*
 * Hits a closed door or window that blocks the path, using the inherited door detection. It stops
 * after about 240 updates, when the door opens, when the entity is two blocks away, or when it
 * walks past the door.
 */
using UnityEngine;

public class DoorAttackTask : DoorTaskBase
{
	private int attackTimeout;

	public override void SetOwner(Entity2 _theEntity)
	{
		base.SetOwner(_theEntity);
		// DoorTaskBase.CanStart rejects a navigator that does not allow movement blocks, so this
		// must be set.
		Entity.GetNavigator().SetMovementBlocksAllowed(true);
	}

	public override bool CanStart()
	{
		if (!base.CanStart())
		{
			return false;
		}
		return !targetDoor.IsOpen(Entity.world, doorPos.x, doorPos.y, doorPos.z);
	}

	public override void OnStart()
	{
		base.OnStart();
		attackTimeout = 240;
	}

	public override bool CanContinue()
	{
		double distanceSq = Entity.GetDistanceSq(doorPos.ToVector3());
		return attackTimeout >= 0 && !targetDoor.IsOpen(Entity.world, doorPos.x, doorPos.y, doorPos.z) && distanceSq < 4d;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		// About one update in twenty fires the held item's attack action.
		if (Entity.GetRandom().Next(20) == 0 && Entity.inventory.holdingItem.AttackAction != null)
		{
			Entity.inventory.holdingItem.AttackAction.ExecuteAction(Entity.inventory.holdingItemData.attackActionData, false);
		}
		attackTimeout--;
	}
}
