/*
 * Holds a box of block values plus entity records, and moves them between .tts files, the world,
 * chunks and other prefabs. Blocks sit in one flat array. GetBlock and SetBlock map coordinates
 * through the current quarter-turn rotation, so callers work in rotated coordinates while the
 * array keeps its stored layout. RotateY updates each block's own rotation, the rotation counter
 * and the entity positions and facings, then swaps the x and z sizes. Load and Save wrap Read and
 * Write with a four-byte header and a version number. Placing into the world goes either block by
 * block locally or as one batched RPC list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Prefab
{
    /// <summary>
    /// Extent in the current rotation; RotateY swaps x and z, and the array length stays
    /// size.x*size.y*size.z.
    /// </summary>
    public Vector3i size;
    // Where the prefab's box stands in the world while it is edited.
    public Vector3i boundingBoxPosition;

    public string filename;

    /// <summary>
    /// When true, the CopyIntoWorld methods also write type 0 cells; otherwise those world cells
    /// are left untouched.
    /// </summary>
    public bool bCopyAirBlocks;

    /// <summary>
    /// Filled by Read only from files of version 3 or later.
    /// </summary>
    public bool bAllowTopSoilDecorations;

    /// <summary>
    /// Quarter turns about y, 0 to 3; GetBlock and SetBlock treat any other value like 0.
    /// </summary>
    public int rotation;

    /// <summary>
    /// Stored layout is x fastest, then y, then z, in the unrotated frame.
    /// </summary>
    private BlockValue[] m_blocks;

    /// <summary>
    /// Save writes this version, and Read branches on the version it reads, so older files still
    /// load.
    /// </summary>
    private static int fileVersion = 4;

    private List<EntityCreationData> m_entities = new List<EntityCreationData>();

    public void SetBoundingBoxPosition(World _world, Vector3i _pos)
    {
        boundingBoxPosition = _pos;
    }

    public Prefab()
    {
    }

    /// <summary>
    /// Clones the block array and each entity record; boundingBoxPosition is not copied and keeps
    /// its default.
    /// </summary>
    public Prefab(Prefab _other)
    {
        this.size = _other.size;
        this.m_blocks = (BlockValue[])_other.m_blocks.Clone();
        this.filename = _other.filename;
        this.bCopyAirBlocks = _other.bCopyAirBlocks;
        this.bAllowTopSoilDecorations = _other.bAllowTopSoilDecorations;
        this.rotation = _other.rotation;
        foreach (EntityCreationData entityCreationData in _other.m_entities)
        {
            this.m_entities.Add(entityCreationData.Clone());
        }
    }

    /// <summary>
    /// Each entry starts as the default BlockValue.
    /// </summary>
    public Prefab(Vector3i _size)
    {
        this.size = _size;
        this.m_blocks = new BlockValue[_size.x * _size.y * _size.z];
        this.rotation = 0;
    }

    public void SetBlock(int _x, int _y, int _z, BlockValue _bv)
    {
        // Example: stored size (4,2,3) turned left once gives size (3,2,4) and rotation 1; (0,0,0)
        // maps to 0 + 0 + (3-0-1)*4*2 = 16, which is stored cell (0,0,2).
        switch (this.rotation)
        {
        case 0:
            this.m_blocks[_x + _y * this.size.x + _z * this.size.x * this.size.y] = _bv;
            break;
        case 1:
            this.m_blocks[_z + _y * this.size.z + (this.size.x - _x - 1) * this.size.z * this.size.y] = _bv;
            break;
        case 2:
            this.m_blocks[this.size.x - _x - 1 + _y * this.size.x + (this.size.z - _z - 1) * this.size.x * this.size.y] = _bv;
            break;
        case 3:
            this.m_blocks[this.size.z - _z - 1 + _y * this.size.z + _x * this.size.z * this.size.y] = _bv;
            break;
        default:
            this.m_blocks[_x + _y * this.size.x + _z * this.size.x * this.size.y] = _bv;
            break;
        }
    }

    public BlockValue GetBlock(int _x, int _y, int _z)
    {
        // Uses the same mapping as SetBlock, so a value written at some coordinates reads back at
        // the same coordinates.
        int num = this.rotation;
        if (num == 0)
        {
            return this.m_blocks[_x + _y * this.size.x + _z * this.size.x * this.size.y];
        }
        if (num == 1)
        {
            return this.m_blocks[_z + _y * this.size.z + (this.size.x - _x - 1) * this.size.z * this.size.y];
        }
        if (num == 2)
        {
            return this.m_blocks[this.size.x - _x - 1 + _y * this.size.x + (this.size.z - _z - 1) * this.size.x * this.size.y];
        }
        if (num != 3)
        {
            return this.m_blocks[_x + _y * this.size.x + _z * this.size.x * this.size.y];
        }
        return this.m_blocks[this.size.z - _z - 1 + _y * this.size.z + _x * this.size.z * this.size.y];
    }

    public bool Load(string _prefabFileName)
    {
        bool result = true;
        this.filename = _prefabFileName;
        BinaryReader binaryReader = null;
        try
        {
            // The name is resolved under the game's Data/Prefabs folder, and .tts is appended.
            string filePathFull = string.Concat(new string[]
            {
                GameUtils.GetGameDir("Data/Prefabs"),
                "/",
                _prefabFileName,
                ".tts"
            });
            binaryReader = new BinaryReader(File.OpenRead(filePathFull));
            // The header is the characters t, t, s and a zero byte; BinaryReader's default UTF-8
            // reads them as Save writes them.
            if (binaryReader.ReadChar() != 't' || binaryReader.ReadChar() != 't' || binaryReader.ReadChar() != 's' || binaryReader.ReadChar() != '\0')
            {
                binaryReader.Close();
                return false;
            }
            uint version = binaryReader.ReadUInt32();
            this.Read(binaryReader, version);
        }
        catch (Exception)
        {
            result = false;
        }
        if (binaryReader != null)
        {
            binaryReader.Close();
        }
        return result;
    }

    public void Save(string _prefabFileName)
    {
        string filePathFull = string.Concat(new string[]
        {
            GameUtils.GetGameDir("Data/Prefabs"),
            "/",
            _prefabFileName,
            ".tts"
        });
        // FileMode.Create replaces an existing file of the same name.
        BinaryWriter binaryWriter = new BinaryWriter(File.Open(filePathFull, FileMode.Create));
        binaryWriter.Write('t');
        binaryWriter.Write('t');
        binaryWriter.Write('s');
        binaryWriter.Write((byte)0);
        binaryWriter.Write((uint)Prefab.fileVersion);
        this.Write(binaryWriter);
        binaryWriter.Close();
    }

    private void Write(BinaryWriter _bw)
    {
        // Sizes are written as shorts, so each axis must fit in 16 bits to survive a round trip.
        _bw.Write((short)this.size.x);
        _bw.Write((short)this.size.y);
        _bw.Write((short)this.size.z);
        _bw.Write(this.bCopyAirBlocks);
        _bw.Write(this.bAllowTopSoilDecorations);
        // Blocks are written through GetBlock, x outermost, then z, then y. Read uses the same
        // order with rotation reset to 0, so a rotated prefab is saved in its rotated form.
        int i = 0;
        while (i < this.size.x)
        {
            int j = 0;
            while (j < this.size.z)
            {
                int k = 0;
                while (k < this.size.y)
                {
                    _bw.Write(this.GetBlock(i, k, j).rawData);
                    k++;
                }
                j++;
            }
            i++;
        }
        _bw.Write((short)this.m_entities.Count);
        foreach (EntityCreationData entityCreationData in this.m_entities)
        {
            entityCreationData.write(_bw);
        }
    }

    /// <summary>
    /// Reads the body in the order Write produced it, starting just after the version.
    /// </summary>
    private void Read(BinaryReader _br, uint _version)
    {
        this.size = default(Vector3i);
        this.size.x = (int)_br.ReadInt16();
        this.size.y = (int)_br.ReadInt16();
        this.size.z = (int)_br.ReadInt16();
        // Version 1 files carry neither flag and version 2 only bCopyAirBlocks; a missing flag
        // keeps the value this object already had.
        if (_version >= 2u)
        {
            this.bCopyAirBlocks = _br.ReadBoolean();
        }
        if (_version >= 3u)
        {
            this.bAllowTopSoilDecorations = _br.ReadBoolean();
        }
        this.m_blocks = new BlockValue[this.size.x * this.size.y * this.size.z];
        // Rotation must be 0 before the SetBlock calls so the data lands in the plain layout.
        this.rotation = 0;
        int i = 0;
        while (i < this.size.x)
        {
            int j = 0;
            while (j < this.size.z)
            {
                int k = 0;
                while (k < this.size.y)
                {
                    this.SetBlock(i, k, j, new BlockValue(_br.ReadUInt32()));
                    k++;
                }
                j++;
            }
            i++;
        }
        // Entities are cleared first, so files before version 4 load with none.
        this.m_entities.Clear();
        if (_version >= 4u)
        {
            int num = (int)_br.ReadInt16();
            for (int l = 0; l < num; l++)
            {
                EntityCreationData item = new EntityCreationData();
                item.read(_br);
                this.m_entities.Add(item);
            }
        }
    }

    public void RotateY(bool _bLeft)
    {
        for (int i = 0; i < this.m_blocks.Length; i++)
        {
            BlockValue blockValue = this.m_blocks[i];
            // Each block's own rotation is updated by the shape belonging to its type.
            this.m_blocks[i] = Block.Blocks[blockValue.type].Shape.RotateY(_bLeft, blockValue);
        }
        if (_bLeft)
        {
            this.rotation++;
            if (this.rotation > 3)
            {
                this.rotation = 0;
            }
        }
        else
        {
            this.rotation--;
            if (this.rotation < 0)
            {
                this.rotation = 3;
            }
        }
        // Positions use the sizes from before the turn. Left maps (x, z) to (size.z − z, x) and
        // right maps it to (z, size.x − x), with yaw shifted by −90° or +90°. Example: with size.z
        // 4, an entity at (1, 0, 0.5) turned left moves to (3.5, 0, 1).
        foreach (EntityCreationData entityCreationData in this.m_entities)
        {
            if (_bLeft)
            {
                entityCreationData.pos = new Vector3((float)this.size.z - entityCreationData.pos.z, entityCreationData.pos.y, entityCreationData.pos.x);
                entityCreationData.rot = new Vector3(entityCreationData.rot.x, entityCreationData.rot.y - 90f, entityCreationData.rot.z);
            }
            else
            {
                entityCreationData.pos = new Vector3(entityCreationData.pos.z, entityCreationData.pos.y, (float)this.size.x - entityCreationData.pos.x);
                entityCreationData.rot = new Vector3(entityCreationData.rot.x, entityCreationData.rot.y + 90f, entityCreationData.rot.z);
            }
        }
        // The swap comes last because the entity formulas above need the old sizes.
        int x = this.size.x;
        this.size.x = this.size.z;
        this.size.z = x;
    }

    /// <summary>
    /// Cells that Equal _src get _dst, but rotation, damage and the meta fields are copied from the
    /// matched cell instead of from _dst.
    /// </summary>
    public void Replace(BlockValue _src, BlockValue _dst)
    {
        for (int i = 0; i < this.size.x; i++)
        {
            for (int j = 0; j < this.size.z; j++)
            {
                for (int k = 0; k < this.size.y; k++)
                {
                    if (this.GetBlock(i, k, j).Equals(_src))
                    {
                        BlockValue block = this.GetBlock(i, k, j);
                        BlockValue _bv = _dst;
                        _bv.rotation = block.rotation;
                        _bv.damage = block.damage;
                        _bv.meta = block.meta;
                        _bv.meta2 = block.meta2;
                        _bv.meta3 = block.meta3;
                        this.SetBlock(i, k, j, _bv);
                    }
                }
            }
        }
    }

    public void CopyInto(Prefab _other, Vector3i _relPos)
    {
        // A positive offset moves where writing starts in this prefab, and a negative one moves
        // where reading starts in _other. Example: x offset −2 reads _other from x=2 and writes
        // from x=0; with widths 5 and 10 that covers min(3, 10) = 3 columns. Air cells in the
        // overlap are copied too.
        int num = (_relPos.x <= 0) ? 0 : _relPos.x;
        int num2 = (_relPos.x >= 0) ? 0 : (-_relPos.x);
        int num3 = (_relPos.y <= 0) ? 0 : _relPos.y;
        int num4 = (_relPos.y >= 0) ? 0 : (-_relPos.y);
        int num5 = (_relPos.z <= 0) ? 0 : _relPos.z;
        int num6 = (_relPos.z >= 0) ? 0 : (-_relPos.z);
        int num7 = 0;
        // The loop runs over the smaller size on each axis, less the offset on that side.
        while (num7 < Math.Min(_other.size.y - num4, this.size.y - num3))
        {
            int num8 = 0;
            while (num8 < Math.Min(_other.size.x - num2, this.size.x - num))
            {
                int num9 = 0;
                while (num9 < Math.Min(_other.size.z - num6, this.size.z - num5))
                {
                    this.SetBlock(num8 + num, num7 + num3, num9 + num5, _other.GetBlock(num8 + num2, num7 + num4, num9 + num6));
                    num9++;
                }
                num8++;
            }
            num7++;
        }
    }

    public void CopyIntoWorldRPC(GameManager _gm, Vector3i _destinationPos)
    {
        // Builds one BlockPosType per cell to place, with a flag set when Block.LightValues for
        // the type is nonzero, and sends the whole list in one SetBlocksRPC call.
        List<BlockPosType> list = new List<BlockPosType>();
        for (int i = 0; i < this.size.y; i++)
        {
            for (int j = 0; j < this.size.x; j++)
            {
                for (int k = 0; k < this.size.z; k++)
                {
                    BlockValue block = this.GetBlock(j, i, k);
                    // Type 0 cells are skipped unless bCopyAirBlocks is set.
                    if (this.bCopyAirBlocks || block.type != 0)
                    {
                        bool bilock = Block.LightValues[block.type] != 0;
                        list.Add(new BlockPosType(j + _destinationPos.x, i + _destinationPos.y, k + _destinationPos.z, block.rawData, bilock));
                    }
                }
            }
        }
        _gm.SetBlocksRPC(list);
    }

    /// <summary>
    /// Writes into _world one cell at a time, using the same type 0 rule as CopyIntoWorldRPC.
    /// </summary>
    public void CopyIntoWorldLocal(World _world, Vector3i _destinationPos)
    {
        int i = 0;
        while (i < this.size.y)
        {
            int j = 0;
            while (j < this.size.x)
            {
                int k = 0;
                while (k < this.size.z)
                {
                    BlockValue block = this.GetBlock(j, i, k);
                    if (this.bCopyAirBlocks || block.type != 0)
                    {
                        _world.SetBlock(new Vector3i(j + _destinationPos.x, i + _destinationPos.y, k + _destinationPos.z), block, false, false);
                    }
                    k++;
                }
                j++;
            }
            i++;
        }
    }

    public void CopyEntitiesIntoWorld(World _world, Vector3i _destinationPos, ICollection<int> _entityIds)
    {
        // _entityIds is cleared first and ends up holding the ids of the spawned entities.
        if (_entityIds != null)
        {
            _entityIds.Clear();
        }
        foreach (EntityCreationData entityCreationData in this.m_entities)
        {
            // This also overwrites the id kept in the prefab's own record.
            entityCreationData.id = Entity.InvalidEntityId;
            Entity entity = EntityFactory.CreateEntity(entityCreationData);
            // Stored positions are relative to the prefab, so the destination is added after
            // creation.
            entity.SetPosition(entity.GetPosition() + _destinationPos.ToVector3());
            _world.SpawnEntityInWorld(entity, false);
            if (_entityIds != null)
            {
                _entityIds.Add(entity.entityId);
            }
        }
    }

    public void CopyEntitiesIntoChunkStub(Chunk _chunk, Vector3i _destinationPos, ICollection<int> _entityIds)
    {
        // Adds only records whose floored x and z, shifted by _destinationPos, fall in _chunk's
        // column. Each gets a shifted clone and a fresh id taken from EntityFactory.nextEntityID.
        // _entityIds is not cleared here, so calls for several chunks add to one collection.
        foreach (EntityCreationData entityCreationData in this.m_entities)
        {
            int num = GameUtils.Fastfloor(entityCreationData.pos.x) + _destinationPos.x;
            int num2 = GameUtils.Fastfloor(entityCreationData.pos.z) + _destinationPos.z;
            if (_chunk.X == World.toChunkXZ(num) && _chunk.Z == World.toChunkXZ(num2))
            {
                EntityCreationData entityCreationData2 = entityCreationData.Clone();
                entityCreationData2.pos += _destinationPos.ToVector3();
                entityCreationData2.id = EntityFactory.nextEntityID++;
                _chunk.AddEntityStub(entityCreationData2);
                if (_entityIds != null)
                {
                    _entityIds.Add(entityCreationData2.id);
                }
            }
        }
    }

    public Vector3i CopyFromWorldWithEntities(World _world, Vector3i _posStart, Vector3i _posEnd, ICollection<int> _entityIds)
    {
        // The corners may come in any order, and both are included. Example: (3,0,5) and (1,2,5)
        // give min (1,0,5) and size (3,3,1). The min corner is returned and is the origin for
        // entity positions.
        Vector3i vector3i = new Vector3i(Math.Min(_posStart.x, _posEnd.x), Math.Min(_posStart.y, _posEnd.y), Math.Min(_posStart.z, _posEnd.z));
        Vector3i vector3i2 = new Vector3i(Math.Max(_posStart.x, _posEnd.x), Math.Max(_posStart.y, _posEnd.y), Math.Max(_posStart.z, _posEnd.z));
        this.size.x = Math.Abs(vector3i2.x - vector3i.x) + 1;
        this.size.y = Math.Abs(vector3i2.y - vector3i.y) + 1;
        this.size.z = Math.Abs(vector3i2.z - vector3i.z) + 1;
        this.m_blocks = new BlockValue[this.size.x * this.size.y * this.size.z];
        this.rotation = 0;
        int num = 0;
        // Blocks are stored with rotation 0, so prefab cell (0,0,0) is the min corner.
        for (int i = vector3i.y; i <= vector3i2.y; i++)
        {
            int num2 = 0;
            for (int j = vector3i.x; j <= vector3i2.x; j++)
            {
                int num3 = 0;
                for (int k = vector3i.z; k <= vector3i2.z; k++)
                {
                    this.SetBlock(num2, num, num3, _world.GetBlock(j, i, k));
                    num3++;
                }
                num2++;
            }
            num++;
        }
        this.m_entities.Clear();
        // Entities come from every chunk column that overlaps the box in x and z. The bounds reach
        // max+1, so entities anywhere in the last cell are included.
        int num4 = World.toChunkXZ(vector3i.x);
        int num5 = World.toChunkXZ(vector3i.z);
        int num6 = World.toChunkXZ(vector3i2.x);
        int num7 = World.toChunkXZ(vector3i2.z);
        Bounds bb = BoundsUtil.BoundsForMinMax((float)vector3i.x, (float)vector3i.y, (float)vector3i.z, (float)(vector3i2.x + 1), (float)(vector3i2.y + 1), (float)(vector3i2.z + 1));
        List<Entity> list = new List<Entity>();
        for (int l = num4; l <= num6; l++)
        {
            for (int m = num5; m <= num7; m++)
            {
                Chunk chunk = _world.GetChunk(l, 0, m);
                if (chunk != null)
                {
                    chunk.GetEntitiesInBounds(typeof(Entity), bb, list);
                }
            }
        }
        // Cleared only after the scan; it ends up holding the world ids of the captured entities.
        if (_entityIds != null)
        {
            _entityIds.Clear();
        }
        foreach (Entity entity in list)
        {
            // Players are never captured.
            if (entity is EntityPlayer)
            {
                continue;
            }
            EntityCreationData item = new EntityCreationData(entity);
            // bb.min equals the min corner, so stored positions become relative to the prefab's
            // origin.
            item.pos -= new Vector3(bb.min.x, bb.min.y, bb.min.z);
            this.m_entities.Add(item);
            if (_entityIds != null)
            {
                _entityIds.Add(entity.entityId);
            }
        }
        return vector3i;
    }

    /// <summary>
    /// Deep in the same sense as the copy constructor: new array, cloned entity records.
    /// </summary>
    public Prefab Clone()
    {
        return new Prefab(this);
    }
}
