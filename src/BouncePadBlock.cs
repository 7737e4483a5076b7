/*
 * Block whose gravity handling sets the entity's upward motion to 3, with Top as its default face.
 */
using UnityEngine;

public class BouncePadBlock : Block
{
    public BouncePadBlock() { }
    public override void ApplyGravity(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue, Entity entity)
    {
        entity.Motion.y = 3f;
    }
    public override BlockFace GetDefaultFace()
    {
        return BlockFace.Top;
    }
}
