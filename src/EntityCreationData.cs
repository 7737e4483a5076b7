using System.IO;
using UnityEngine;

/// <summary>
/// What it takes to create an entity again: its class, id, position and rotation.
/// </summary>
public class EntityCreationData
{
    public int entityClass;
    public int id = Entity.InvalidEntityId;
    public Vector3 pos;
    public Vector3 rot;

    public EntityCreationData()
    {
    }

    public EntityCreationData(Entity _entity)
    {
        entityClass = _entity.entityClass;
        id = _entity.entityId;
        pos = _entity.GetPosition();
        rot = _entity.transform.eulerAngles;
    }

    public EntityCreationData Clone()
    {
        return (EntityCreationData)MemberwiseClone();
    }

    public void read(BinaryReader _br)
    {
        entityClass = _br.ReadInt32();
        id = _br.ReadInt32();
        pos = new Vector3(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle());
        rot = new Vector3(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle());
    }

    public void write(BinaryWriter _bw)
    {
        _bw.Write(entityClass);
        _bw.Write(id);
        _bw.Write(pos.x); _bw.Write(pos.y); _bw.Write(pos.z);
        _bw.Write(rot.x); _bw.Write(rot.y); _bw.Write(rot.z);
    }
}
