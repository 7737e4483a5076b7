/*
 * Web block that slows the entities inside it, with bounds inset by 1/16 on the sides and top but
 * none at the bottom.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WebBlock : Block
{
    public WebBlock() { }

    public override void GetBoundsWithOffset(BlockValue _blockValue, int _x, int _y, int _z, float _distortedY, List<Bounds> _result)
    {
        float num = 0.0625f;
        _result.Add(BoundsUtil.FromMinMax((float)_x + num, (float)_y, (float)_z + num, (float)(_x + 1) - num, (float)(_y + 1) - num, (float)(_z + 1) - num));
    }

    public override IList<Bounds> GetBoundsAt(BlockValue _blockValue, Vector3 _blockPos)
    {
        Block.staticList_IntersectRayWithBlockList.Clear();
        this.GetBoundsWithOffset(_blockValue, (int)_blockPos.x, (int)_blockPos.y, (int)_blockPos.z, 0f, Block.staticList_IntersectRayWithBlockList);
        // Returns the shared static list, cleared and refilled on each call.
        return Block.staticList_IntersectRayWithBlockList;
    }

    public override bool OnEntityInside(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue, Entity _e)
    {
        // Each call lowers MoveSpeed by 5, floored at 0, so 8 becomes 3 and 3 becomes 0.
        _e.MoveSpeed = Mathf.Max(_e.MoveSpeed - 5f, 0f);
        return true;
    }
}
