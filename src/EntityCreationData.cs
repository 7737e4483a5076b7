using System.IO;
using UnityEngine;

/// <summary>
/// What it takes to create an entity again: its class (the local player's is the remote player's
/// class, "player"), id, position, rotation and health (0: as its class gives it).
/// </summary>
public class EntityCreationData
{
    public int entityClass;
    public int id = Entity.InvalidEntityId;
    public Vector3 pos;
    public Vector3 rot;
    public int health;

    public EntityCreationData()
    {
    }

    public EntityCreationData(Entity _entity)
    {
        entityClass = _entity is EntityPlayerLocal ? EntityClass.FromString("player") : _entity.entityClass;
        id = _entity.entityId;
        pos = _entity.GetPosition();
        rot = _entity.transform.eulerAngles;
        if (_entity is Entity2)
            health = ((Entity2)_entity).Health;
    }

    /// <summary>
    /// An entity of a level's entities.xml: class, id, pos, rot and health attributes.
    /// </summary>
    public EntityCreationData(System.Xml.XmlElement _element)
    {
        entityClass = int.Parse(_element.GetAttribute("class"));
        if (_element.HasAttribute("id"))
            id = int.Parse(_element.GetAttribute("id"));
        pos = GameUtils.ParseVector3(_element.GetAttribute("pos"));
        rot = GameUtils.ParseVector3(_element.GetAttribute("rot"));
        if (_element.HasAttribute("health"))
            health = int.Parse(_element.GetAttribute("health"));
    }

    public void writeXml(StreamWriter _sw)
    {
        System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
        _sw.WriteLine(string.Format(ci, "  <entity class=\"{0}\" id=\"{1}\" pos=\"{2},{3},{4}\" rot=\"{5},{6},{7}\" health=\"{8}\"/>", entityClass, id, pos.x, pos.y, pos.z, rot.x, rot.y, rot.z, health));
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
