/*
 * Rotatable base block that never blocks a face and reads Meta only when the given block shares
 * this block's material. Liquids get a tick rate of 40 and other materials get 0.
 */
using System;
using UnityEngine;

public abstract class MetaBlockBase : Block
{
    protected MetaBlockBase()
    {
        SetRotated(true);
    }

    public override bool IsBlockedOnFace(BlockValue _blockValue, BlockFace crossingFace)
    {
        return false;
    }

    public int GetMatchingMeta(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue)
    {
        if (Blocks[_blockValue.Type].Material != Material)
        {
            return -1;
        }
        return (int)_blockValue.Meta;
    }

    /// <summary>
    /// Returns -1 for a block of another material; Meta of 8 or more maps to 0, so a Meta of 9
    /// renders as 0.
    /// </summary>
    public int GetRenderMeta(IBlockAccess _blockAccess, int _x, int _y, int _z, BlockValue _blockValue)
    {
        if (Blocks[_blockValue.Type].Material != Material)
        {
            return -1;
        }
        int num = (int)_blockValue.Meta;
        if (num >= 8)
        {
            num = 0;
        }
        return num;
    }

    public override int GetTickRate()
    {
        if (Material.IsLiquid)
        {
            return 40;
        }
        return 0;
    }
}
