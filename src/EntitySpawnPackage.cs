/// <summary>
/// Carries an EntityCreationData record. Read fills a fresh record from the stream, and Process
/// builds an entity from that record through EntityFactory and adds it to the world. Process does
/// nothing when there is no world.
/// </summary>
public class EntitySpawnPackage : NetPackage {
    public EntityCreationData CreationData;

    public EntitySpawnPackage() {
    }

    public EntitySpawnPackage(EntityCreationData _es) {
        CreationData = _es;
    }

    public override NetPacketType GetPacketId() {
        return NetPacketType.EntitySpawn;
    }

    public override void Read(System.IO.BinaryReader _reader) {
        CreationData = new EntityCreationData();
        CreationData.read(_reader);
    }

    public override void Write(System.IO.BinaryWriter _writer) {
        base.Write(_writer);
        // CreationData must be set before Write is called, because the parameterless constructor
        // leaves it null.
        CreationData.write(_writer);
    }

    public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback) {
        if (_world == null) {
            return;
        }
        Entity entity = EntityFactory.CreateEntity(CreationData);
        _world.SpawnEntityInWorld(entity, true);
    }

    public override int GetSizeInBytes() {
        return 20;
    }
}
