/*
 * Holds level entities as creation data until the chunk at their position is decorated, then adds
 * them to that chunk as stubs. Load fills the pending list from entities.xml in the level folder.
 * Save writes that list, plus every saved entity in loaded chunks, back to the same file. In the
 * editor, a removed chunk returns its saved entities to the pending list, so Save still writes
 * them. Every read or write of the pending list is done under a lock on the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Equality and hash code use only entityId, so hashed sets treat two instances for the same entity
/// as one.
/// </summary>
internal class ObservedEntity
{
    public int entityId;
    public Entity entity;
    public Vector3i curChunkPos;
    public bool bLocalPlayer;
    public int viewDim;
    public HashSet<long> chunksLoaded =new HashSet<long>();
    public HashSetList<long> chunksAround =new HashSetList<long>();

    public ObservedEntity(Entity _entity, bool _bLocalPlayer, int _viewDim)
    {
        this.entityId = _entity.entityId;
        this.entity = _entity;
        // Chunk column comes from the floored x and z of the entity's position at construction; y
        // is always 0.
        this.curChunkPos = new Vector3i(World.toChunkXZ(GameUtils.Fastfloor(this.entity.GetPosition().x)), 0,
            World.toChunkXZ(GameUtils.Fastfloor(this.entity.GetPosition().z)));
        this.bLocalPlayer = _bLocalPlayer;
        this.viewDim = _viewDim;
    }

    public override int GetHashCode() => this.entityId;

    public override bool Equals(object obj) => obj is ObservedEntity && ((ObservedEntity)obj).entityId == this.entityId;
}

public class DynamicEntityDecorator : IChunkCallback, IDynamicDecorator
{
    private World world;
    private List<EntityCreationData> pendingEntities = new List<EntityCreationData>();
    private List<EntityCreationData> placedEntities = new List<EntityCreationData>();

    public DynamicEntityDecorator(World _world)
    {
        this.world = _world;
        // Registers with the chunk cache as an IChunkCallback, which is how OnChunkRemoved gets
        // called.
        this.world.ChunkCache.AddChunkCallback(this);
    }

    public bool Load(string _path, string _levelName)
    {
        // Returns false only when the file is missing. A read or parse error is logged and still
        // returns true, and the pending list may then hold only the entries read before the error.
        if (!GameUtils.FileExists(_path + "/" + _levelName + "/entities.xml"))
            return false;
        try
        {
            lock (this.pendingEntities)
            {
                this.pendingEntities.Clear();
                foreach (XmlNode childNode in (XmlNode)new XmlFile(_path, _levelName + "/entities.xml").XmlDoc
                    .DocumentElement)
                {
                    // Only element children named entity are kept; text, comments and other
                    // elements are skipped.
                    if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("entity"))
                        this.pendingEntities.Add(new EntityCreationData((XmlElement)childNode));
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError((object)("Loading entities xml file for level '" + _levelName + "': " + ex.Message));
        }

        return true;
    }

    public bool Save(string _path, string _levelName)
    {
        List<EntityCreationData> entityCreationDataList = new List<EntityCreationData>();
        // Entities are gathered under the chunk cache lock, and the file is written after that
        // lock is released.
        lock (this.world.ChunkCache.GetSyncRoot())
        {
            foreach (Chunk chunk in (IEnumerable)this.world.ChunkCache.GetChunkArray())
            {
                foreach (List<Entity> entityList in chunk.entityLists)
                {
                    foreach (Entity entity in entityList)
                    {
                        if (entity.IsSavedToFile())
                            entityCreationDataList.Add(new EntityCreationData(entity));
                    }
                }
            }
        }

        try
        {
            // The StreamWriter overwrites any existing file. Pending entities are written first,
            // then those from loaded chunks.
            StreamWriter streamWriter = new StreamWriter(_path + "/" + _levelName + "/entities.xml");
            ((TextWriter)streamWriter).WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            ((TextWriter)streamWriter).WriteLine("<entities>");
            lock (this.pendingEntities)
            {
                foreach (EntityCreationData entityCreationData in this.pendingEntities)
                    entityCreationData.writeXml(streamWriter);
            }

            foreach (EntityCreationData entityCreationData in entityCreationDataList)
                entityCreationData.writeXml(streamWriter);
            ((TextWriter)streamWriter).WriteLine("</entities>");
            streamWriter.Close();
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError((object)ex.ToString());
            return false;
        }
    }

    public void DecorateChunk(World _world, Chunk _chunk, IWorldDecorator _decoPossible, System.Random _random)
    {
        lock (this.pendingEntities)
        {
            this.placedEntities.Clear();
            for (int index = 0; index < this.pendingEntities.Count; ++index)
            {
                // Matches by floored position, so pos.x = -0.5 becomes -1 rather than 0 before
                // conversion to a chunk coordinate.
                if (_chunk.X == World.toChunkXZ(GameUtils.Fastfloor(this.pendingEntities[index].pos.x)) &&
                    _chunk.Z == World.toChunkXZ(GameUtils.Fastfloor(this.pendingEntities[index].pos.z)))
                {
                    EntityCreationData creationData = this.pendingEntities[index];
                    _chunk.AddEntityStub(creationData);
                    this.placedEntities.Add(creationData);
                }
            }

            // Removal waits until the scan ends so that indices in the first loop stay valid.
            // List.Remove deletes the first entry equal to each placed one.
            for (int index = 0; index < this.placedEntities.Count; ++index)
                this.pendingEntities.Remove(this.placedEntities[index]);
        }
    }

    /// <summary>
    /// The entity waits, as its creation data, until the chunk at its position is decorated.
    /// </summary>
    public void AddPendingEntity(EntityCreationData _ecd)
    {
        lock (this.pendingEntities)
            this.pendingEntities.Add(_ecd);
    }

    public static UnityEngine.Color colNormal = new UnityEngine.Color(0.0f, 0.4f, 0.0f, 0.7f);
    public static UnityEngine.Color colActive = new UnityEngine.Color(0.6f, 1f, 0.0f, 0.5f);

    public void OnChunkAdded(Chunk _c)
    {
    }

    public void OnChunkRemoved(Chunk _c)
    {
        // Outside the editor, removed chunks leave nothing pending.
        if (!this.world.IsEditor())
            return;
        lock (this.pendingEntities)
        {
            for (int index1 = 0; index1 < _c.entityLists.Length; ++index1)
            {
                for (int index2 = 0; index2 < _c.entityLists[index1].Count; ++index2)
                {
                    if (_c.entityLists[index1][index2].IsSavedToFile())
                    {
                        EntityCreationData creationData = new EntityCreationData(_c.entityLists[index1][index2]);
                        // The pending data carries Entity.InvalidEntityId instead of the removed
                        // entity's id.
                        creationData.id = Entity.InvalidEntityId;
                        this.pendingEntities.Add(creationData);
                    }
                }
            }
        }
    }
}
