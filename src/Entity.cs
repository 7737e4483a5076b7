using UnityEngine;

/// <summary>
/// Something that lives in the world under an id: its object's position is its position.
/// </summary>
public class Entity : MonoBehaviour
{
    public const int InvalidEntityId = -1;

    public static int InvalidId { get { return InvalidEntityId; } }

    public const int DefaultHealth = 100;

    public int entityId = InvalidEntityId;
    public int entityClass;
    public World world;
    public Vector3 position;
    public float width = 1f;
    public float depth = 1f;
    public float height = 1.8f;
    public Bounds boundingBox;
    public float rotationYaw;
    public float rotationPitch;
    public bool onGround;
    public float fallDistance;
    public bool isEntityRemote;
    public int lerpTicks;
    // The list of its chunk's slice that the world keeps the entity in.
    public System.Collections.Generic.List<Entity> chunkEntities;

    public int EntityId { get { return entityId; } set { entityId = value; } }

    public ref int entityClassId => ref entityClass;
    public ref Vector3 Position => ref position;
    public Vector3 motion;
    public ref Vector3 Motion => ref motion;
    // Scales the push of the input; webs cut it, each move restores it before touching blocks.
    public const float DefaultMoveSpeed = 10f;
    public float MoveSpeed = DefaultMoveSpeed;

    // The move the editor gives an entity that stands still otherwise: a heading and a code.
    public bool IsMoving;
    public Vector3 moveVec;
    public float moveYaw;
    public int MotionCode;

    private Vector3 lerpPos;
    private float lerpYaw, lerpPitch;
    private bool markedToUnload;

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

    /// <summary>
    /// The living creature is kept in its level's entities.xml; players are saved with their own
    /// data, and what EntityCreationData can't make again (an item's stack) is not kept.
    /// </summary>
    public virtual bool IsSavedToFile()
    {
        return this is Entity2 && !(this is EntityPlayer) && !IsDead;
    }

    public virtual float GetWeight()
    {
        return weight;
    }

    /// <summary>
    /// The position as last sent over the network, in 1/32 blocks.
    /// </summary>
    public Vector3i serverPos;
    // The rotation as last sent, in 1/256 turns.
    public int serverYaw, serverPitch;

    public float GetDistanceSq(Vector3 _pos)
    {
        return (position - _pos).sqrMagnitude;
    }

    public float GetDistanceSq(Entity _other)
    {
        return GetDistanceSq(_other.position);
    }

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

    /// <summary>
    /// Moves the entity, its object and its box (feet at the bottom centre).
    /// </summary>
    public virtual void SetPosition(Vector3 _pos)
    {
        position = _pos;
        transform.position = _pos;
        boundingBox = new Bounds(_pos + new Vector3(0f, height / 2f, 0f), new Vector3(width, height, depth));
    }

    public void SetRotation(float _yaw, float _pitch)
    {
        rotationYaw = _yaw;
        rotationPitch = _pitch;
        transform.rotation = Quaternion.Euler(_pitch, _yaw, 0f);
    }

    public void SetLastTickPos(Vector3 _pos)
    {
        lerpPos = _pos;
        lerpTicks = 0;
    }

    /// <summary>
    /// A position and rotation from the network, reached over _ticks ticks.
    /// </summary>
    public void SetLerpTarget(Vector3 _pos, float _pitch, float _yaw, int _ticks)
    {
        lerpPos = _pos;
        lerpPitch = _pitch;
        lerpYaw = _yaw;
        lerpTicks = _ticks;
    }

    public void SetPosAndRotFromNetwork(Vector3 _pos, float _yaw, float _pitch, int _ticks)
    {
        SetLerpTarget(_pos, _pitch, _yaw, _ticks);
    }

    public void SetRotFromNetwork(float _yaw, float _pitch, int _ticks)
    {
        SetLerpTarget(lerpTicks > 0 ? lerpPos : position, _pitch, _yaw, _ticks);
    }

    /// <summary>
    /// One step of the way to the network's position and rotation.
    /// </summary>
    protected void updateLerp()
    {
        if (lerpTicks <= 0)
            return;
        float f = 1f / lerpTicks--;
        SetPosition(position + (lerpPos - position) * f);
        SetRotation(rotationYaw + Mathf.DeltaAngle(rotationYaw, lerpYaw) * f, rotationPitch + (lerpPitch - rotationPitch) * f);
    }

    /// <summary>
    /// The loot list its class gives the entity (LootList), 0 for none.
    /// </summary>
    public int GetLootList()
    {
        EntityClass ec;
        int list = 0;
        if (EntityClass.list.TryGetValue(entityClass, out ec) && ec.Properties.Values.ContainsKey("LootList"))
            int.TryParse(ec.Properties.Values["LootList"], out list);
        return list;
    }

    /// <summary>
    /// True for an entity that a client steers (a player).
    /// </summary>
    /// <summary>Whether the map shows the entity, and with which sprite, layer and blinking.</summary>
    public virtual bool IsDrawMapIcon()
    {
        return false;
    }

    public virtual string GetMapIcon()
    {
        return GetType().Name;
    }

    public virtual int GetLayerForMapIcon()
    {
        return 2;
    }

    public virtual bool IsMapIconBlinking()
    {
        return false;
    }

    public virtual bool IsClientControlled()
    {
        return false;
    }

    /// <summary>
    /// The editor's move: a heading and a motion code (0 stands).
    /// </summary>
    public void SetMoveYaw(float _yaw, int _motionCode)
    {
        moveYaw = _yaw;
        MotionCode = _motionCode;
        IsMoving = _motionCode != 0;
        moveVec = Quaternion.Euler(0f, _yaw, 0f) * Vector3.forward;
        SetRotation(_yaw, rotationPitch);
    }

    /// <summary>
    /// The entity leaves the world at its next update.
    /// </summary>
    public void MarkToUnload()
    {
        markedToUnload = true;
    }

    /// <summary>
    /// One tick of the entity, run by the world.
    /// </summary>
    public virtual void OnUpdateEntity()
    {
        if (markedToUnload && world != null)
        {
            world.RemoveEntity(entityId);
            return;
        }
        updateLerp();
    }
}
