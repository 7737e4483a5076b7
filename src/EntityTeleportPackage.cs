/// <summary>
/// Sends an entity's absolute position as three floats, together with pitch, yaw and the ground
/// flag, all captured from the entity by the second constructor. Write emits the base header, then
/// the id, position, pitch, yaw and flag, and Read takes them in that order.
/// </summary>
public class EntityTeleportPackage : NetPackage {
    private int entityId;
    private UnityEngine.Vector3 position;
    private float pitch;
    private float yaw;
    private bool onGround;

    public EntityTeleportPackage() {
    }

    public EntityTeleportPackage(Entity _entity) {
        entityId = _entity.entityId;
        position = _entity.position;
        pitch = _entity.rotationPitch;
        yaw = _entity.rotationYaw;
        onGround = _entity.onGround;
    }

    public override NetPacketType GetPacketId() {
        return NetPacketType.EntityTeleport;
    }

    public override void Read(System.IO.BinaryReader _reader) {
        entityId = _reader.ReadInt32();
        position = new UnityEngine.Vector3(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());
        pitch = _reader.ReadSingle();
        yaw = _reader.ReadSingle();
        onGround = _reader.ReadBoolean();
    }

    public override void Write(System.IO.BinaryWriter _writer) {
        base.Write(_writer);
        _writer.Write(entityId);
        _writer.Write(position.x);
        _writer.Write(position.y);
        _writer.Write(position.z);
        _writer.Write(pitch);
        _writer.Write(yaw);
        _writer.Write(onGround);
    }

    public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback) {
        if (_world == null) {
            return;
        }
        Entity entity = _world.GetEntity(entityId);
        if (entity != null) {
            // serverPos is reset in its 32-steps-per-unit form so that later relative moves build
            // from the new point; position (1.5, 64, -2.25) gives (48, 2048, -72).
            entity.serverPos = new Vector3i(position * 32f);
            entity.SetPosition(position);
            // SetRotation takes yaw before pitch, the reverse of the order on the wire.
            entity.SetRotation(yaw, pitch);
            entity.SetLastTickPos(position);
            entity.onGround = onGround;
            if (entity is Entity2) {
                ((Entity2)entity).lerpTicks = 0;
            }
        } else {
            UnityEngine.Debug.Log("Discarding " + GetType().Name + " for entity Id=" + entityId);
        }
    }

    public override int GetSizeInBytes() {
        return 20;
    }
}
