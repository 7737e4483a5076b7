using UnityEngine;

/// <summary>
/// An item lying in the world for a while.
/// </summary>
public class EntityItem : Entity
{
    public ItemStack itemStack;
    public float lifetime;

    /// <summary>
    /// One tick on the server: the item falls to the solid ground under it, and goes when its
    /// lifetime (in seconds) ends.
    /// </summary>
    public override void OnUpdateEntity()
    {
        base.OnUpdateEntity();
        if (world == null || isEntityRemote || IsDead)
            return;
        lifetime -= 1f / GameConstants.TicksPerSecond;
        if (lifetime <= 0f)
        {
            SetDead();
            return;
        }
        motion.y = (motion.y - 0.08f) * 0.98f;
        float y = position.y + motion.y;
        int x = GameUtils.Floor(position.x), z = GameUtils.Floor(position.z);
        for (int by = GameUtils.Floor(position.y - 0.001f); by >= GameUtils.Floor(y) && by >= 0; by--)
        {
            BlockValue bv = world.GetBlock(x, by, z);
            if (bv.type != 0 && !Block.Blocks[bv.type].Material.IsLiquid && Block.Blocks[bv.type].IsBlockedOnFace(bv, (BlockFace)Block.NoFace))
            {
                y = by + 1;
                motion.y = 0f;
                break;
            }
        }
        onGround = motion.y == 0f;
        if (y != position.y)
            SetPosition(new Vector3(position.x, y, position.z));
    }

    /// <summary>
    /// A blast destroys the item; Explosion then sets it dead.
    /// </summary>
    public virtual void OnDamagedByExplosion()
    {
        lifetime = 0f;
    }
}
