/*
 * Carries one entity ID over the network as a 32-bit integer. Processing it removes that entity
 * from the given world.
 */
using System.IO;
using UnityEngine;

public class EntityDestroyPackage : NetPackage
{
    public int EntityId;

    /// <summary>
    /// Leaves EntityId at zero until Read fills it from the stream.
    /// </summary>
    public EntityDestroyPackage()
    {	}

    public EntityDestroyPackage(int _entityId)
    {
        this.EntityId = _entityId;
    }

    public override NetPacketType GetPacketId()
    {
        return NetPacketType.EntityDestroy;
    }

    public override void Read(BinaryReader _reader)
    {
        this.EntityId = _reader.ReadInt32();
    }

    public override void Write(BinaryWriter _writer)
    {
        base.Write(_writer);
        _writer.Write(this.EntityId);
    }

    public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
    {
        if (_world == null) {
            return;
        }
        _world.RemoveEntity(this.EntityId);
    }

    /// <summary>
    /// Four bytes, the size of the single Int32 payload.
    /// </summary>
    public override int GetSizeInBytes()
    {
        return 4;
    }

}
