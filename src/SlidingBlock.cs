/*
 * A six-stage StatefulBlock in which each Grow call raises Meta by one. Depending on the stage, it
 * changes Meta2 in place, moves the block up into air, or marks the sibling cells below, writing
 * every change with SetBlockRPC.
 */
using System;
using UnityEngine;


public class SlidingBlock : StatefulBlock
{

    public SlidingBlock() { }

    public override int GetMaxGrowthStage() { return 6; }

    public override void Grow(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue)
    {
        // SiblingBlockValue fills the cells this block leaves, and its Type identifies those cells
        // when they lie below.
        var EmptyBlock = SiblingBlockValue;
        // The incremented Meta picks the case; values above 6 match no case, and nothing is
        // written.
        _blockValue.Meta++;

        switch (_blockValue.Meta)
        {
            // Stages 1 and 2 only set Meta2 to 1 and then 2 in place.
            case 1:
                _blockValue.Meta2 = 1;
                _world.SetBlockRPC(new Vector3i(_x, _y, _z), _blockValue);
                break;
            case 2:
                _blockValue.Meta2 = 2;
                _world.SetBlockRPC(new Vector3i(_x, _y, _z), _blockValue);
                break;
            case 3:
                if (_world.GetBlock(_x, _y + 1, _z).Type == 0) // if the block above is air, extend upwards
                {
                    // The block leaves its cell as the sibling with Meta2 0 and is written one
                    // higher with Meta2 1, carrying the new stage in Meta; if the cell above is
                    // not air, nothing is written.
                    EmptyBlock.Meta2 = 0;
                    _world.SetBlockRPC(new Vector3i(_x, _y, _z), EmptyBlock);
                    _blockValue.Meta2 = 1;
                    _world.SetBlockRPC(new Vector3i(_x, _y + 1, _z), _blockValue);
                }
                break;
            case 4:
                BlockValue LowerBlockValue = _world.GetBlock(_x, _y - 1, _z);
                if (LowerBlockValue.Type == EmptyBlock.Type) // if the lower block is the empty block, drop down by one
                {
                    // The lower sibling gets Meta2 1, while this block stays in place with Meta2
                    // 2.
                    LowerBlockValue.Meta2 = 1;
                    _world.SetBlockRPC(new Vector3i(_x, _y - 1, _z), LowerBlockValue);
                    _blockValue.Meta2 = 2;
                    _world.SetBlockRPC(new Vector3i(_x, _y, _z), _blockValue);
                }
                break;
            case 5:
                if (_world.GetBlock(_x, _y + 1, _z).Type == 0) // if the block above is air...
                {
                    if (_world.GetBlock(_x, _y - 1, _z).Type == EmptyBlock.Type) // ...and the lower block is the empty block, extend upwards
                    {
                        EmptyBlock.Meta2 = 0;
                        _world.SetBlockRPC(new Vector3i(_x, _y, _z), EmptyBlock);
                        _blockValue.Meta2 = 1;
                        _world.SetBlockRPC(new Vector3i(_x, _y + 1, _z), _blockValue);
                    }
                }
                break;
            case 6:
                BlockValue LowerBlockValue2 = _world.GetBlock(_x, _y - 1, _z);
                if (LowerBlockValue2.Type == EmptyBlock.Type) // if the lower block is the empty block...
                {
                    // Needs sibling cells at both depths, for example y 9 and y 8 under a block at
                    // y 10; then y 9 gets Meta2 1 and y 10 becomes the sibling with Meta2 2.
                    if ((_world.GetBlock(_x, _y - 2, _z).Type == EmptyBlock.Type)) // ...and so is the one below it, drop down by one
                    {
                        LowerBlockValue2.Meta2 = 1;
                        _world.SetBlockRPC(new Vector3i(_x, _y - 1, _z), LowerBlockValue2);
                        EmptyBlock.Meta2 = 2;
                        _world.SetBlockRPC(new Vector3i(_x, _y, _z), EmptyBlock);
                    }
                }
                break;
        }
    }


    /// <summary>
    /// Fixed growth chance of 5, whatever the position.
    /// </summary>
    public override float GetGrowthChance(WorldAccess _world, int _x, int _y, int _z) { return 5f; }
}
