/// <summary>
/// Sends only an entity's rotation. Write emits the base header, the id as int32, and yaw and pitch
/// as int16; Read takes the same fields in that order. Process turns the 256-steps-per-turn angles
/// into degrees, so a pitch of -32 becomes -45. When no entity has that id, it logs the update and
/// drops it.
/// </summary>
public class EntityRotationPackage : NetPackage {
    public int EntityId;
    public int Yaw;
    public int Pitch;

    public EntityRotationPackage() {
    }

    public EntityRotationPackage(int _entityId, int _yaw, int _pitch) {
        EntityId = _entityId;
        Yaw = _yaw;
        Pitch = _pitch;
    }

    public override NetPacketType GetPacketId() {
        return NetPacketType.EntityRotation;
    }

    public override void Read(System.IO.BinaryReader _reader) {
        EntityId = _reader.ReadInt32();
        Yaw = _reader.ReadInt16();
        Pitch = _reader.ReadInt16();
    }

    public override void Write(System.IO.BinaryWriter _writer) {
        base.Write(_writer);
        _writer.Write(EntityId);
        _writer.Write((short)Yaw);
        _writer.Write((short)Pitch);
    }

    public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback) {
        if (_world == null) {
            return;
        }
        Entity entity = _world.GetEntity(EntityId);
        if (entity != null) {
            float yaw = Yaw * 360 / 256f;
            float pitch = Pitch * 360 / 256f;
            entity.SetRotFromNetwork(yaw, pitch, 3);
        } else {
            UnityEngine.Debug.Log("Discarding " + GetType().Name + " for entity Id=" + EntityId);
        }
    }

    public override int GetSizeInBytes() {
        return 12;
    }
}
