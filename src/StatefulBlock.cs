/*
 * Abstract growable plant built on the soil rules: the ground needs material LightValue of at
 * least 5 or must be transparent. When added, the block may grow once by chance if the light above
 * is at least 9 and its stage is below the maximum. Subclasses supply the maximum stage, the
 * chance and Grow.
 */
using System;
using UnityEngine;

public abstract class StatefulBlock : SoilDependentBlock
{
    public StatefulBlock()
    {
        this.SetRotated(true);
        this.Tags = BlockTags.GrowablePlant;
    }

    public override bool IsValidGround(BlockValue _blockValue, int _blockID)
    {
        return Block.Blocks[_blockID].Material.LightValue >= 5 || Block.Blocks[_blockID].Material.IsTransparent;
    }

    public override void OnBlockAdded(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue)
    {
        base.OnBlockAdded(_world, _blockPos, _blockValue);
        // The base call may have dropped the block; if the cell no longer holds this value, growth
        // is skipped.
        if (!_world.GetBlock(_blockPos).Equals(_blockValue))
        {
            return;
        }
        // Needs a light value of at least 9 above. Meta is the growth stage.
        if (_world.GetBlockLightValue(_blockPos + Vector3i.up) >= 9)
        {
            if (_blockValue.Meta >= this.GetMaxGrowthStage())
            {
                return;
            }
            float num = this.GetGrowthChance(_world, _blockPos.x, _blockPos.y, _blockPos.z);
            // Grows when Next(n) returns 0, a 1 in n chance with n = (int)(30 / chance) + 1; a
            // chance of 3 gives n = 11.
            if (_world.GetRand().Next((int)(30f / num) + 1) == 0)
            {
                this.Grow(_world, _blockPos.x, _blockPos.y, _blockPos.z, _blockValue);
            }
        }
    }

    public abstract int GetMaxGrowthStage();

    public abstract void Grow(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue);

    public abstract float GetGrowthChance(WorldAccess _world, int _x, int _y, int _z);
}
