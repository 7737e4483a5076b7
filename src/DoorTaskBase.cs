/*
 * Detects a door or window block next to an entity that is stuck while following a path, and
 * tracks when the entity has moved past it. CanStart fills doorPos and targetDoor for subclasses.
 * OnStart records the starting offset to the door centre. OnUpdate ends the interaction once that
 * offset reverses direction.
 */
using UnityEngine;

public abstract class DoorTaskBase : AITask
{
	protected Vector3i doorPos;

	protected DoorBlock targetDoor;

	private bool hasStoppedDoorInteraction;

	private float startDeltaX;

	private float startDeltaZ;

	public override bool CanStart()
	{
		if (!Entity.IsCollidedHorizontally)
		{
			return false;
		}
		PathNavigator navigator = Entity.GetNavigator();
		NodeCursor path = navigator.GetPath();
		if (path == null || path.IsAtEnd() || !navigator.IsMovementBlocksAllowed())
		{
			return false;
		}
		// Checks path nodes up to one past the current index, taking the block one above each node
		// and accepting it within squared distance 2.3 of the entity.
		for (int i = 0; i < GameUtils.Min(path.GetIndex() + 2, path.GetCount()); i++)
		{
			PathNode node = path.GetNodeAt(i);
			doorPos = new Vector3i(node.X, node.Y + 1, node.Z);
			if (Entity.GetDistanceSq(doorPos.ToVector3()) > 2.3f)
			{
				continue;
			}
			targetDoor = findDoor(doorPos);
			if (targetDoor != null)
			{
				return true;
			}
		}
		// Falls back to the block one above the entity's own position.
		doorPos = new Vector3i(GameUtils.FloorToInt(Entity.Position.x), GameUtils.FloorToInt(Entity.Position.y + 1f), GameUtils.FloorToInt(Entity.Position.z));
		targetDoor = findDoor(doorPos);
		return targetDoor != null;
	}

	public override bool CanContinue()
	{
		return !hasStoppedDoorInteraction;
	}

	public override void OnStart()
	{
		hasStoppedDoorInteraction = false;
		startDeltaX = doorPos.x + 0.5f - Entity.Position.x;
		startDeltaZ = doorPos.z + 0.5f - Entity.Position.z;
	}

	public override void OnUpdate()
	{
		float dx = doorPos.x + 0.5f - Entity.Position.x;
		float dz = doorPos.z + 0.5f - Entity.Position.z;
		// A negative dot product means the door centre is now behind: a start offset of (1, 0) and
		// a current one of (-0.2, 0) give -0.2.
		float dot = startDeltaX * dx + startDeltaZ * dz;
		if (dot < 0f)
		{
			hasStoppedDoorInteraction = true;
		}
	}

	private DoorBlock findDoor(Vector3i _pos)
	{
		int type = Entity.world.GetBlock(_pos).type;
		if (!Block.Blocks[type].HasTag(BlockTags.Door) && !Block.Blocks[type].HasTag(BlockTags.Window))
		{
			return null;
		}
		return (DoorBlock)Block.Blocks[type];
	}
}
