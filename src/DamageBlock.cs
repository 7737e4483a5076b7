/*
 * Block that hurts living entities inside it. Init reads the damage amount from the Damage
 * property. Collision boxes are shrunk by 0.1 on every side. OnEntityInside deals that damage with
 * armour ignored and a direction from the block's bottom centre to the entity.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageBlock : Block
{
    public DamageBlock()
    {
    }

    protected static string PropDamage = "Damage";

    public override void Init()
    {
        base.Init();
        // If the text is not an integer, TryParse sets damage to 0.
        int.TryParse(this.Properties.Values[PropDamage], out this.damage);
    }

    public override void GetBoundsWithOffset(BlockValue _blockValue, int _x, int _y, int _z, float _distortedY, List<Bounds> _result)
    {
        base.GetBoundsWithOffset(_blockValue, _x, _y, _z, _distortedY, _result);
        // Example: a box from (5,0,5) to (6,1,6) becomes (5.1,0.1,5.1) to (5.9,0.9,5.9).
        Vector3 v = new Vector3(0.1f, 0.1f, 0.1f);
        for (int i = 0; i < _result.Count; i++)
        {
            Bounds value = _result[i];
            value.SetMinMax(value.min + v, value.max - v);
            _result[i] = value;
        }
    }

    public override IList<Bounds> GetBoundsAt(BlockValue _blockValue, Vector3 _blockPos)
    {
        // The returned list is a shared static one, so the next call that fills it replaces these
        // contents.
        Block.staticList_IntersectRayWithBlockList.Clear();
        this.GetBoundsWithOffset(_blockValue, (int)_blockPos.x, (int)_blockPos.y, (int)_blockPos.z, 0f, Block.staticList_IntersectRayWithBlockList);
        return Block.staticList_IntersectRayWithBlockList;
    }

    public override bool OnEntityInside(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue, Entity _targetEntity)
    {
        if (!(_targetEntity is Entity2))
        {
            return false;
        }
        Entity2 entityAlive = (Entity2)_targetEntity;
        if (entityAlive.isEntityInvulnerable)
        {
            return false;
        }
        EnumDamageSourceType damageSource = EnumDamageSourceType.DamageBlock;
        // The vector points from (x+0.5, y, z+0.5) to the entity and is scaled by 6.
        Vector3 direction = 6f * (_targetEntity.transform.position - new Vector3((float)_x + 0.5f, (float)_y, (float)_z + 0.5f));
        DamageSource damageSource2 = new DamageSource(damageSource, direction);
        damageSource2.SetIgnoreArmor(true);
        // The result of DamageEntity is passed back; StagedDamageBlock only wears itself down when
        // this is true.
        return _targetEntity.DamageEntity(damageSource2, this.damage, false);
    }

    protected int damage;
}
