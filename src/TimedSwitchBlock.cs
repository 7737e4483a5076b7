/*
 * Two-stage StatefulBlock. The first Grow sets Meta and Meta2 to 1 in place, and the second
 * replaces the block with its sibling with Meta2 0, at a fixed growth chance of 5.
 */
using UnityEngine;

public class TimedSwitchBlock : StatefulBlock
{
    public TimedSwitchBlock() { }

    public override int GetMaxGrowthStage() { return 2; }

    public override void Grow(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue)
    {
        _blockValue.Meta++;
        switch (_blockValue.Meta)
        {
            case 1:
                _blockValue.Meta2 = 1;
                _world.SetBlockRPC(new Vector3i(_x, _y, _z), _blockValue);
                break;
            case 2:
                _blockValue = SiblingBlockValue;
                _blockValue.Meta2 = 0;
                _world.SetBlockRPC(new Vector3i(_x, _y, _z), _blockValue);
                break;
        }
    }

    public override float GetGrowthChance(WorldAccess _world, int _x, int _y, int _z) { return 5f; }
}
