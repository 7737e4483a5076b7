/*
 * Tracks wetness in Meta. When added, the block checks for liquid nearby and sets Meta to 7 and
 * Meta2 to 1. When no liquid is near, it drops Meta by one, and once Meta reaches 0 with nothing
 * growable above, it reverts to its sibling block. Each gravity call with an entity has a
 * one-in-ten chance of reverting it, and so does a non-air, non-plant block above after any
 * neighbour change. Every change is written with SetBlockRPC.
 */
using System;
using UnityEngine;

public class ProximityBlock : Block
{
    public ProximityBlock()
    {
        this.SetRotated(true);
    }

    public override void OnBlockAdded(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue)
    {
        // Reads the value the world stores at this position rather than the one passed in, so the
        // checks below see the current Meta.
        BlockValue _blockValue2 = _world.GetBlock(_blockPos);

        if (IsNearWater(_world, _blockPos.x, _blockPos.y, _blockPos.z))
        {
            // Rewrites only when Meta is not already 7, so a block that stays wet is not written
            // again.
            if (_blockValue2.Meta != 7)
            {
                // apply wet bonus
                _blockValue2.Meta = 7;
                _blockValue2.Meta2 = 1;
                _world.SetBlockRPC(_blockPos, _blockValue2);
            }
        }
        else if (_blockValue2.Meta > 0)
        {
            // lose wet bonus
            _blockValue2.Meta--;
            _blockValue2.Meta2 = 0;
            _world.SetBlockRPC(_blockPos, _blockValue2);
        }
        else if (!this.HasPlantAbove(_world, _blockPos.x, _blockPos.y, _blockPos.z))
        {
            this.RevertToSibling(_world, _blockPos);
        }
    }

    public override void ApplyGravity(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue, Entity entity)
    {
        base.ApplyGravity(_world, _x, _y, _z, _blockValue, entity);
        // Next(10) yields 0 to 9, so one call in ten reverts the block.
        if (_world.GetRand().Next(10) == 0)
        {
            this.RevertToSibling(_world, new Vector3i(_x, _y, _z));
        }
    }

    private bool HasPlantAbove(WorldAccess world, int x, int y, int z)
    {
        // With a radius of 0, the loops cover only the single block directly above.
        int num = 0;
        for (int i = x - num; i <= x + num; i++)
        {
            for (int j = z - num; j <= z + num; j++)
            {
                if (Blocks[world.GetBlock(i, y + 1, j).Type].HasTag(BlockTags.GrowablePlant))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private bool IsNearWater(WorldAccess world, int x, int y, int z)
    {
        // Scans a 9 by 9 area at the block's own level and the level above, 162 blocks in all, and
        // stops at the first liquid.
        for (int i = x - 4; i <= x + 4; i++)
        {
            for (int j = y; j <= y + 1; j++)
            {
                for (int k = z - 4; k <= z + 4; k++)
                {
                    if (Blocks[world.GetBlock(i, j, k).Type].Material.IsLiquid)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private void RevertToSibling(WorldAccess world, Vector3i pos)
    {
        world.SetBlockRPC(pos, SiblingBlockValue);
    }

    public override void OnNeighborBlockChanged(World _world, Vector3i _myBlockPos, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue, Vector3i _blockPosThatChanged)
    {
        base.OnNeighborBlockChanged(_world, _myBlockPos, _newNeighborBlockValue, _oldNeighborBlockValue, _blockPosThatChanged);
        int blockAboveType = _world.GetBlock(_myBlockPos.x, _myBlockPos.y + 1, _myBlockPos.z).Type;
        // Air above is allowed; any other block whose material is not a plant reverts this block,
        // whichever neighbour changed.
        if (blockAboveType != 0 && !Blocks[blockAboveType].Material.IsPlant)
        {
            this.RevertToSibling(_world, _myBlockPos);
        }
    }

}
