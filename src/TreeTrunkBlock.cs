/*
 * A tree trunk whose damage depends on the trunk above it and on a flag kept in Meta. While
 * unflagged, a trunk with more trunk directly above takes a third of the damage. Once damage
 * passes 7, the server sets the flag, schedules an update and plays a break sound for all clients.
 */
using UnityEngine;

public class TreeTrunkBlock : Block
{
	public override void OnBlockAdded(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue)
	{
		// Placement calls the base handler directly with FullBlockDamage and entity -1, so the
		// reduction below is skipped.
		base.DamageBlock(_world, _blockPos, _blockValue, GameConstants.FullBlockDamage, -1);
	}

	public override void OnBlockValueChanged(WorldAccess _world, int _x, int _y, int _z, BlockValue _oldBlockValue, BlockValue _newBlockValue)
	{
		// Over 7 damage, the server flags the trunk (stored, so the flag is set once) and schedules
		// an update in 20 ticks.
		if (!_world.IsRemote() && _newBlockValue.Damage > 7 && _newBlockValue.Meta == 0)
		{
			_newBlockValue.Meta = 1;
			_world.SetBlockRPC(new Vector3i(_x, _y, _z), _newBlockValue);
			_world.GetWBT().AddScheduledBlockUpdate(new Vector3i(_x, _y, _z), _newBlockValue.Type, 20);
			// The sound plays at the trunk's corner position.
			_world.GetGameManager().GetRPCNetworkView().RPC("RPC_PlaySoundAtPosition", RPCMode.All, new Vector3(_x, _y, _z), "trunkbreaks", 0, 100);
		}
	}

	public override int DamageBlock(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, float _damagePoints, int _entityId)
	{
		if (_blockValue.Meta == 0 && _world.GetBlock(_blockPos + Vector3i.up).Type == _blockValue.Type)
		{
			// For example, 30 points become 10 while the trunk is unflagged and has more trunk
			// above it.
			_damagePoints /= 3f;
		}
		return base.DamageBlock(_world, _blockPos, _blockValue, _damagePoints, _entityId);
	}
}
