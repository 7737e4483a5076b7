/*
 * TimedSwitchBlock with a lower fixed growth chance, 3 instead of 5.
 */
using UnityEngine;

public class SlowTimedSwitchBlock : TimedSwitchBlock
{
    public SlowTimedSwitchBlock() { }

    public override float GetGrowthChance(WorldAccess _world, int _x, int _y, int _z) { return 3f; }
}
