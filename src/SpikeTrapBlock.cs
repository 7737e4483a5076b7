/*
 * A low spike trap. Its wear stage, stored in Damage, is how many type ids its block type lies
 * above its sibling's. It has a thin collision box, blocks no face, has no step height and needs a
 * solid cube below it. Each time an entity is inside, the trap hurts the entity less as the stage
 * rises and moves on to the next type until stage 5. From then on it takes full-block damage.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpikeTrapBlock : DamageBlock
{
	public override void GetBoundsWithOffset(BlockValue _blockValue, int _x, int _y, int _z, float _distortedAddY, List<Bounds> _result)
	{
		float num = 0.2f;
		// Inset by 0.2 on x and z and 0.2 tall: for a block at (0,0,0), the box spans 0.2 to 0.8
		// across and 0 to 0.2 up.
		_result.Add(BoundsUtil.FromMinMax(_x + num, _y, _z + num, (float)(_x + 1) - num, (float)_y + 0.2f, (float)(_z + 1) - num));
	}

	public override IList<Bounds> GetBoundsAt(BlockValue _blockValue, Vector3 _blockPos)
	{
		// Fills and returns the shared static list, so callers must read it before the next call
		// clears it.
		Block.staticList_IntersectRayWithBlockList.Clear();
		GetBoundsWithOffset(_blockValue, (int)_blockPos.x, (int)_blockPos.y, (int)_blockPos.z, 0f, Block.staticList_IntersectRayWithBlockList);
		return Block.staticList_IntersectRayWithBlockList;
	}

	public override bool IsBlockedOnFace(BlockValue _blockValue, BlockFace crossingFace)
	{
		return false;
	}

	public override float GetStepHeightOnFace(BlockValue _blockValue, BlockFace crossingFace)
	{
		return 0f;
	}

	public override bool CanPlaceBlockAt(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue)
	{
		return base.CanPlaceBlockAt(_world, _blockPos, _blockValue) && Block.Blocks[_world.GetBlock(_blockPos - Vector3i.up).Type].Shape.IsSolidCube;
	}

	public override BlockValue UpdateBlockValue(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, Entity2 _ea)
	{
		// For example, a type three ids above its sibling gets Damage 3.
		_blockValue.Damage = (byte)(_blockValue.Type - SiblingBlockValue.Type);
		return _blockValue;
	}

	public override bool OnEntityInside(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue, Entity _targetEntity)
	{
		// Sets the inherited damage field before the base call: Damage 0 deals 35 and Damage 5
		// deals 10.
		damage = (6 - _blockValue.Damage + 1) * 5;
		if (!base.OnEntityInside(_world, _x, _y, _z, _blockValue, _targetEntity))
		{
			return false;
		}
		int num = GameConstants.FullBlockDamage;
		// Below stage 5 the trap takes 1 point and moves to the next type only if that type has
		// the same sibling; from stage 5 on it takes FullBlockDamage.
		if (_blockValue.Damage < 5)
		{
			if (Block.Blocks[_blockValue.Type + 1].SiblingBlockValue.Type == SiblingBlockValue.Type)
			{
				_blockValue.Type++;
			}
			num = 1;
		}
		// A null target is credited as InvalidEntityId.
		DamageBlock(_world, new Vector3i(_x, _y, _z), _blockValue, num, ((UnityEngine.Object)_targetEntity != (UnityEngine.Object)null) ? _targetEntity.EntityId : Entity.InvalidEntityId);
		return true;
	}
}
