/// <summary>
/// An item lying in the world for a while.
/// </summary>
public class EntityItem : Entity
{
    public ItemStack itemStack;
    public float lifetime;

    public WorldAccess jm { get { return world; } }

    /// <summary>
    /// A blast destroys the item; Explosion then sets it dead.
    /// </summary>
    public virtual void OnDamagedByExplosion()
    {
        lifetime = 0f;
    }
}
