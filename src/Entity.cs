using UnityEngine;

/// <summary>
/// Something that lives in the world under an id: its object's position is its position.
/// </summary>
public class Entity : MonoBehaviour
{
    public const int InvalidEntityId = -1;
    public static int InvalidId { get { return InvalidEntityId; } }
    public static int ᙯᙃ { get { return InvalidEntityId; } }

    public int entityId = InvalidEntityId;
    public int entityClass;
    public World world;
    public Vector3 position;
    public float width = 1f;
    public float depth = 1f;

    public int EntityId { get { return entityId; } set { entityId = value; } }
    public ref int jn => ref entityId;

    public Vector3 motion;
    public ref Vector3 Motion => ref motion;
    public float MoveSpeed;

    /// <summary>
    /// True when the hit took effect; a plain entity takes none.
    /// </summary>
    public virtual bool DamageEntity(DamageSource _damageSource, int _strength, bool _isCriticalHit)
    {
        return false;
    }

    public bool IsDead;

    /// <summary>
    /// A dead entity leaves its world.
    /// </summary>
    public virtual void SetDead()
    {
        IsDead = true;
        if (world != null)
            world.RemoveEntity(entityId);
    }

    // Mass in kg; a block under an entity gives way below a tenth of it in stability.
    public float weight = 70f;

    public virtual float GetWeight()
    {
        return weight;
    }

    /// <summary>
    /// The position as last sent over the network, in 1/32 blocks.
    /// </summary>
    public Vector3i serverPos;

    public float GetDistanceSq(Vector3 _pos)
    {
        return (position - _pos).sqrMagnitude;
    }

    public float ke(Vector3 _pos) => GetDistanceSq(_pos);

    /// <summary>
    /// A noise was made near the entity; creatures that hear override this.
    /// </summary>
    public virtual void OnNoiseNearby(Vector3 _pos, NoiseManager.Noise _noise)
    {
    }

    public Vector3 GetPosition()
    {
        return position;
    }

    public virtual void SetPosition(Vector3 _pos)
    {
        position = _pos;
        transform.position = _pos;
    }
}
