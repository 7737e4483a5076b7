/*
 * A damage block that wears out. After each hit that actually damages an entity, its damage rises
 * by one and is stored by RPC. When the damage reaches exactly 15, DamageBlock is called instead
 * of storing the value.
 */
using UnityEngine;

public class StagedDamageBlock : DamageBlock
{
    public StagedDamageBlock()
    {
    }

    public override bool OnEntityInside(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue, Entity _targetEntity)
    {
        // No wear when the base dealt no damage.
        if (!base.OnEntityInside(_world, _x, _y, _z, _blockValue, _targetEntity))
        {
            return false;
        }
        _blockValue.damage++;
        if (_blockValue.damage == 15)
        {
            this.DamageBlock(_world, new Vector3i(_x, _y, _z), _blockValue, GameConstants.MaxWeatherLevel, ((_targetEntity != null) ? _targetEntity.entityId : Entity.InvalidEntityId));
        }
        else
        {
            _world.SetBlockRPC(new Vector3i(_x, _y, _z), _blockValue);
        }
        return true;
    }
}
