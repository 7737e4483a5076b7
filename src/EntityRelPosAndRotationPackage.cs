/// <summary>
/// Sends an entity's position change and its rotation in compact form. Write emits the base header,
/// then the id as int32, the three delta components as signed bytes, yaw and pitch as int16, and
/// the ground flag; Read takes the same fields in that order. Process adds the delta to the
/// entity's serverPos, which counts 32 steps per world unit, and converts the angles from 256 steps
/// per turn to degrees.
/// </summary>
public class EntityRelPosAndRotationPackage : NetPackage {
    public int EntityId;
    public Vector3i DeltaPosition;
    public int Yaw;
    public int Pitch;
    public bool OnGround;

    public EntityRelPosAndRotationPackage() {
    }

    public EntityRelPosAndRotationPackage(int _entityId, Vector3i _dVec, int _yaw, int _pitch, bool _onGround) {
        EntityId = _entityId;
        DeltaPosition = _dVec;
        Yaw = _yaw;
        Pitch = _pitch;
        OnGround = _onGround;
    }

    public override NetPacketType GetPacketId() {
        return NetPacketType.EntityRelPosAndRotation;
    }

    public override void Read(System.IO.BinaryReader _reader) {
        EntityId = _reader.ReadInt32();
        DeltaPosition = new Vector3i(_reader.ReadSByte(), _reader.ReadSByte(), _reader.ReadSByte());
        Yaw = _reader.ReadInt16();
        Pitch = _reader.ReadInt16();
        OnGround = _reader.ReadBoolean();
    }

    public override void Write(System.IO.BinaryWriter _writer) {
        base.Write(_writer);
        _writer.Write(EntityId);
        // Each delta component has to fit in -128..127, about four world units at 32 steps per
        // unit; outside that range the sbyte cast does not keep the value.
        _writer.Write((sbyte)DeltaPosition.x);
        _writer.Write((sbyte)DeltaPosition.y);
        _writer.Write((sbyte)DeltaPosition.z);
        _writer.Write((short)Yaw);
        _writer.Write((short)Pitch);
        _writer.Write(OnGround);
    }

    public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback) {
        if (_world == null) {
            return;
        }
        Entity entity = _world.GetEntity(EntityId);
        if (entity != null) {
            entity.serverPos += DeltaPosition;
            // Example: serverPos (48, 2048, -72) becomes position (1.5, 64, -2.25), and yaw 64
            // becomes 64 * 360 / 256 = 90 degrees.
            UnityEngine.Vector3 position = entity.serverPos.ToVector3() / 32f;
            float yaw = Yaw * 360 / 256f;
            float pitch = Pitch * 360 / 256f;
            entity.SetPosAndRotFromNetwork(position, yaw, pitch, 3);
            entity.onGround = OnGround;
        } else {
            UnityEngine.Debug.Log("Discarding " + GetType().Name + " for entity Id=" + EntityId);
        }
    }

    public override int GetSizeInBytes() {
        return 24;
    }
}
