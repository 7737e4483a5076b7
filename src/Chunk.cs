/*
 * Holds one chunk column's blocks, light, heights, biomes, stability, entities and tile entities,
 * along with the mesh builders its blocks are drawn into. Block layers come from a shared pool and
 * are allocated only when a block or light value differs from what an empty layer implies. Reset
 * returns the layers so a pooled chunk can be reused. The block setters keep the height map
 * current, and both the light and the stability code read that map. save/load and write/read share
 * one serialisation: layers, entity stubs and tile entities follow the column maps, and reading
 * ends by recomputing stability.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A column of 16 x 256 x 16 blocks, kept as one ChunkBlockStore per y-layer (null while the layer
/// is all air and dark), with heights, biomes, stability, entities and tile entities.
/// </summary>
public class Chunk : IMemoryPoolableObject
{
    /// <summary>
    /// Version 9 adds the light bytes to each layer.
    /// </summary>
    public const uint MAX_VERSION = 9;

    public enum LIGHT_TYPE
    {
        SUN,
        BLOCK
    }

    public static MemoryPooledObject<Chunk> Pool = new MemoryPooledObject<Chunk>(100000);

    /// <summary>
    /// Cache and ChunkPoolManager are other names for Pool; all three return the same instance.
    /// </summary>
    public static MemoryPooledObject<Chunk> Cache { get { return Pool; } }

    public static MemoryPooledObject<Chunk> ChunkPoolManager { get { return Pool; } }

    /// <summary>
    /// Shared by all chunks. Layers are taken from it in getOrCreateLayer and readData and handed
    /// back in Reset and readData.
    /// </summary>
    private static MemoryPooledObject<ChunkBlockStore> layerPool = new MemoryPooledObject<ChunkBlockStore>(1000000);

    public int X;
    public int Y;
    public int Z;

    /// <summary>
    /// Pipeline flags are volatile so each read sees the latest write from any thread. Reset sets
    /// NeedsDecoration and NeedsLightCalculation and clears the rest.
    /// </summary>
    public volatile bool NeedsDecoration;
    public volatile bool NeedsRegeneration;
    public volatile bool NeedsCopying;
    public volatile bool NeedsDistortion;
    public volatile bool NeedsSaving;
    /// <summary>
    /// The light still has to be calculated (cleared where the provider sets it itself).
    /// </summary>
    public volatile bool NeedsLightCalculation;
    public volatile bool isModified;
    public volatile bool IsLocked;
    public volatile bool IsDisposed;
    public volatile bool InMeshRecreation;
    public volatile bool CSCopyingStatus;
    public volatile bool CSDistortionStatus;
    public volatile bool CSLightingStatus;
    public volatile bool CSLightRegenerationStatus;
    /// <summary>
    /// Set once the meshes have been rebuilt from the blocks, cleared with them.
    /// </summary>
    public volatile bool IsMeshBuilt;

    public bool bNeedsRegeneration { get { return NeedsRegeneration; } set { NeedsRegeneration = value; } }

    public bool needsSaving { get { return NeedsSaving; } set { NeedsSaving = value; } }

    /// <summary>
    /// Its meshes are built and can be shown.
    /// </summary>
    public bool IsAvailable
    {
        get { return IsMeshBuilt && !IsDisposed; }
    }

    /// <summary>
    /// Indexed by absolute y. A null entry reads as air, with the implied sun light that getLight
    /// gives it.
    /// </summary>
    private ChunkBlockStore[] layers = new ChunkBlockStore[WorldAccess.ChunkBlockYDim];
    /// <summary>
    /// Stability bytes per layer, null while every value in that layer is 0. ResetStability
    /// rebuilds them after each read.
    /// </summary>
    private byte[][] stability = new byte[WorldAccess.ChunkBlockYDim][];
    /// <summary>
    /// Highest non-air y of each column, indexed by xzIndex. It is stored as a byte, so heights run
    /// from 0 to 255.
    /// </summary>
    private byte[] heightMap = new byte[WorldAccess.ChunkBlockXDim * WorldAccess.ChunkBlockZDim];
    private byte[] biomeIds = new byte[WorldAccess.ChunkBlockXDim * WorldAccess.ChunkBlockZDim];
    /// <summary>
    /// A separate height per column. ToTerrain uses it as the top of what it copies, and it is
    /// saved next to the height map.
    /// </summary>
    public byte[,] TerrainHeight = new byte[WorldAccess.ChunkBlockXDim, WorldAccess.ChunkBlockZDim];

    /// <summary>
    /// Entities by vertical slice of 16 blocks.
    /// </summary>
    public List<Entity>[] entityLists = new List<Entity>[WorldAccess.ChunkBlockYDim / 16];
    private Dictionary<Vector3i, TileEntity> tileEntities = new Dictionary<Vector3i, TileEntity>();
    private List<EntityCreationData> entityStubs = new List<EntityCreationData>();
    /// <summary>
    /// Keyed by vertexKey; each dictionary is guarded by a lock on itself.
    /// </summary>
    private Dictionary<int, Vector3> vertexOffsets = new Dictionary<int, Vector3>();
    private Dictionary<int, float> vertexYOffsets = new Dictionary<int, float>();
    /// <summary>
    /// Created on the first GetMeshes call.
    /// </summary>
    private MeshBuilder[] meshes;

    public Chunk()
    {
        // The lists must exist before Reset runs, because Reset clears them.
        for (int i = 0; i < entityLists.Length; i++)
            entityLists[i] = new List<Entity>();
        Reset();
    }

    public void Reset()
    {
        X = Y = Z = 0;
        // Layers go back to the pool before their slots are cleared, so a reused chunk starts with
        // no block data.
        for (int y = 0; y < layers.Length; y++)
        {
            if (layers[y] != null)
                layerPool.FreeSync(layers[y]);
            layers[y] = null;
            stability[y] = null;
        }
        Array.Clear(heightMap, 0, heightMap.Length);
        Array.Clear(biomeIds, 0, biomeIds.Length);
        Array.Clear(TerrainHeight, 0, TerrainHeight.Length);
        for (int i = 0; i < entityLists.Length; i++)
            entityLists[i].Clear();
        tileEntities.Clear();
        entityStubs.Clear();
        vertexOffsets.Clear();
        vertexYOffsets.Clear();
        // A reset chunk is taken to need decoration and light; every other state flag starts
        // false.
        NeedsDecoration = true;
        NeedsLightCalculation = true;
        NeedsRegeneration = NeedsCopying = NeedsDistortion = NeedsSaving = isModified = false;
        IsLocked = IsDisposed = InMeshRecreation = IsMeshBuilt = false;
        CSCopyingStatus = CSDistortionStatus = CSLightingStatus = CSLightRegenerationStatus = false;
    }

    public Vector3i GetWorldPos()
    {
        // Chunk coordinates shifted by the per-axis size powers give the world position of local
        // block (0,0,0).
        return new Vector3i(X << WorldAccess.ChunkBlockXPow, Y << WorldAccess.ChunkBlockYPow, Z << WorldAccess.ChunkBlockZPow);
    }

    public int getBlockWorldPosX(int _x)
    {
        return (X << WorldAccess.ChunkBlockXPow) + _x;
    }

    public int getBlockWorldPosZ(int _z)
    {
        return (Z << WorldAccess.ChunkBlockZPow) + _z;
    }

    private static int xzIndex(int _x, int _z)
    {
        // x varies fastest. With an x power of 4, column (3,2) gives 3 + 32 = 35.
        return _x + (_z << WorldAccess.ChunkBlockXPow);
    }

    public ChunkBlockStore GetBlockLayer(int _y)
    {
        return layers[_y];
    }

    private ChunkBlockStore getOrCreateLayer(int _y)
    {
        ChunkBlockStore layer = layers[_y];
        if (layer == null)
        {
            layer = layerPool.AllocSync(true);
            // A new layer starts with the light a missing one stands for.
            for (int i = 0; i < heightMap.Length; i++)
                layer.SetMetadata(i, (byte)(_y > heightMap[i] ? 15 : 0));
            layers[_y] = layer;
        }
        return layer;
    }

    public BlockValue GetBlock(int _xzIdx, int _y)
    {
        ChunkBlockStore layer = layers[_y];
        // A missing layer reads as air, so callers never get null.
        return layer == null ? BlockValue.Air : layer.GetBlock(_xzIdx);
    }

    public BlockValue GetBlock(int _x, int _y, int _z)
    {
        return GetBlock(xzIndex(_x, _z), _y);
    }

    public void SetBlockRaw(int _xzIdx, int _y, BlockValue _bv)
    {
        ChunkBlockStore layer = layers[_y];
        if (layer == null)
        {
            // Writing air into a missing layer changes nothing, so no layer is allocated.
            if (_bv.type == 0)
                return;
            layer = getOrCreateLayer(_y);
        }
        // Writes all 32 bits, so rotation, meta and damage are replaced along with the type. The
        // height map is not touched here.
        layer.SetFullBlock(_xzIdx, _bv.rawData);
        NeedsSaving = true;
    }

    public void SetBlockRaw(int _x, int _y, int _z, BlockValue _bv)
    {
        SetBlockRaw(xzIndex(_x, _z), _y, _bv);
    }

    /// <summary>
    /// Sets the block and keeps the height map up to date; blocks are not told.
    /// </summary>
    public void SetBlockWithoutNotify(int _x, int _y, int _z, BlockValue _bv)
    {
        int idx = xzIndex(_x, _z);
        SetBlockRaw(idx, _y, _bv);
        // A non-air block above the column's height raises the height; one placed below it leaves
        // the height as it is.
        if (_bv.type != 0)
        {
            if (_y > heightMap[idx])
                heightMap[idx] = (byte)_y;
        }
        else if (_y == heightMap[idx])
        {
            // Removing the top block scans down to the next non-air block: height 64 with the next
            // block at 60 gives 60. An empty column stops at 0 even when y 0 is air.
            int h = _y;
            while (h > 0 && GetBlock(idx, h).type == 0)
                h--;
            heightMap[idx] = (byte)h;
        }
        isModified = true;
    }

    /// <summary>
    /// Sets a block at local x/z and absolute y, telling the old block it left the chunk and the new
    /// one it arrived (with world coordinates).
    /// </summary>
    public void SetBlock(WorldAccess _world, int _x, int _y, int _z, BlockValue _bv)
    {
        BlockValue old = GetBlock(_x, _y, _z);
        SetBlockWithoutNotify(_x, _y, _z, _bv);
        int wx = getBlockWorldPosX(_x), wz = getBlockWorldPosZ(_z);
        // Without a block table the block is still set; only the callbacks are skipped.
        if (Block.Blocks == null)
            return;
        // Callbacks fire only when the type changes, so a rotation or meta change is silent. The
        // new block is already stored before either callback runs.
        if (old.type != _bv.type && Block.Blocks[old.type] != null)
            Block.Blocks[old.type].OnChunkBlockRemoved(_world, this, wx, _y, wz, old);
        if (old.type != _bv.type && Block.Blocks[_bv.type] != null)
            Block.Blocks[_bv.type].OnChunkBlockAdded(_world, this, wx, _y, wz, _bv);
    }

    public int GetHeight(int _xzIdx)
    {
        return heightMap[_xzIdx];
    }

    public int GetHeight(int _x, int _z)
    {
        return heightMap[xzIndex(_x, _z)];
    }

    public byte HeightMap(int _x, int _z)
    {
        return heightMap[xzIndex(_x, _z)];
    }

    public void SetHeight(int _x, int _z, byte _h)
    {
        heightMap[xzIndex(_x, _z)] = _h;
    }

    public void SetBlockBiomeId(int _x, int _z, int _biomeId)
    {
        biomeIds[xzIndex(_x, _z)] = (byte)_biomeId;
    }

    public byte GetBlockBiomeId(int _x, int _z)
    {
        return biomeIds[xzIndex(_x, _z)];
    }

    /// <summary>
    /// Sun light in the low, block light in the high nibble of a layer's light byte. A missing
    /// layer is lit by the sun above the column's height and dark below it.
    /// </summary>
    public byte getLight(int _x, int _y, int _z, LIGHT_TYPE _type)
    {
        int idx = xzIndex(_x, _z);
        ChunkBlockStore layer = layers[_y];
        if (layer == null)
            return (byte)(_type == LIGHT_TYPE.SUN && _y > heightMap[idx] ? 15 : 0);
        byte v = layer.GetMetadata(idx);
        // A light byte of 0x3C gives sun light 12 and block light 3.
        return (byte)(_type == LIGHT_TYPE.SUN ? v & 15 : v >> 4);
    }

    public void setLight(int _x, int _y, int _z, byte _value, LIGHT_TYPE _type)
    {
        // Storing the value a missing layer already implies keeps that layer unallocated.
        if (layers[_y] == null && getLight(_x, _y, _z, _type) == _value)
            return;
        int idx = xzIndex(_x, _z);
        ChunkBlockStore layer = getOrCreateLayer(_y);
        byte v = layer.GetMetadata(idx);
        // Only the chosen nibble changes, and the value is cut to 0-15.
        v = _type == LIGHT_TYPE.SUN ? (byte)((v & 0xF0) | (_value & 15)) : (byte)((v & 15) | ((_value & 15) << 4));
        layer.SetMetadata(idx, v);
    }

    /// <summary>
    /// Sun light falls down each column from the top, reduced by every block's opacity.
    /// </summary>
    public void RefreshSunlight()
    {
        for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++)
        {
            for (int z = 0; z < WorldAccess.ChunkBlockZDim; z++)
            {
                // Light starts full above the top and can only drop going down; air passes it on
                // unchanged.
                int light = 15;
                for (int y = WorldAccess.ChunkBlockYDimM1; y >= 0; y--)
                {
                    int type = GetBlock(x, y, z).type;
                    if (type != 0)
                        light = Math.Max(0, light - (Block.LightOpacities != null ? Block.LightOpacities[type] : 15));
                    setLight(x, y, z, (byte)light, LIGHT_TYPE.SUN);
                }
            }
        }
    }

    public byte GetStability(int _x, int _y, int _z)
    {
        byte[] layer = stability[_y];
        // A missing stability layer reads as 0.
        return layer == null ? (byte)0 : layer[xzIndex(_x, _z)];
    }

    public void SetStability(int _x, int _y, int _z, byte _v)
    {
        if (stability[_y] == null)
        {
            // Storing 0 in a missing layer allocates nothing.
            if (_v == 0)
                return;
            stability[_y] = new byte[WorldAccess.ChunkBlockXDim * WorldAccess.ChunkBlockZDim];
        }
        stability[_y][xzIndex(_x, _z)] = _v;
    }

    /// <summary>
    /// Blocks standing on an unbroken column down to the bottom are anchored (15), all others 0.
    /// </summary>
    public void ResetStability()
    {
        for (int y = 0; y < stability.Length; y++)
            stability[y] = null;
        for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++)
        {
            for (int z = 0; z < WorldAccess.ChunkBlockZDim; z++)
            {
                // Each column is walked up from y 0 and stops at its first air block. Blocks at
                // 0-9 and 11 with air at 10 give 15 for 0-9 and leave 11 at 0.
                for (int y = 0; y < WorldAccess.ChunkBlockYDim && GetBlock(x, y, z).type != 0; y++)
                    SetStability(x, y, z, 15);
            }
        }
    }

    public bool GetVertexOffset(int _x, int _y, int _z, out Vector3 _offset)
    {
        lock (vertexOffsets)
            return vertexOffsets.TryGetValue(vertexKey(_x, _y, _z), out _offset);
    }

    public void SetVertexOffset(int _x, int _y, int _z, Vector3 _offset)
    {
        lock (vertexOffsets)
            vertexOffsets[vertexKey(_x, _y, _z)] = _offset;
    }

    public void SetVertexYOffset(int _x, int _y, int _z, float _offsetY)
    {
        lock (vertexYOffsets)
            vertexYOffsets[vertexKey(_x, _y, _z)] = _offsetY;
    }

    private static int vertexKey(int _x, int _y, int _z)
    {
        // Packs x, z and y at shifts 0, 5 and 10, so x and z get five bits each: x 3, y 1, z 2
        // gives 3 + 64 + 1024 = 1091.
        return _x + (_z << 5) + (_y << 10);
    }

    public MeshBuilder[] GetMeshes()
    {
        if (meshes == null)
        {
            // One builder per atlas layer, so a mesh index matches an atlas layer index.
            meshes = new MeshBuilder[AtlasRegistry.Layers.Length];
            for (int i = 0; i < meshes.Length; i++)
                meshes[i] = new MeshBuilder();
        }
        return meshes;
    }

    public void ClearMeshes()
    {
        foreach (MeshBuilder m in GetMeshes())
            m.ConditionalClear();
        // Clearing the meshes also makes IsAvailable false.
        IsMeshBuilt = false;
    }

    public int GetTris()
    {
        int tris = 0;
        foreach (MeshBuilder m in GetMeshes())
            tris += m.Triangles.Count / 3;
        return tris;
    }

    public void AddTileEntity(TileEntity _te)
    {
        // Keyed by local position, so a second tile entity at the same spot replaces the first.
        lock (tileEntities)
            tileEntities[_te.localChunkPos] = _te;
    }

    public TileEntity GetTileEntity(Vector3i _localPos)
    {
        TileEntity te;
        lock (tileEntities)
            return tileEntities.TryGetValue(_localPos, out te) ? te : null;
    }

    public TileEntity GetTileEntity(int _entityId)
    {
        lock (tileEntities)
        {
            // A linear scan over all tile entities; it returns null when no id matches.
            foreach (TileEntity te in tileEntities.Values)
            {
                if (te.entityId == _entityId)
                    return te;
            }
        }
        return null;
    }

    public void RemoveTileEntityAt<T>(World _world, Vector3i _localPos) where T : TileEntity
    {
        lock (tileEntities)
        {
            TileEntity te;
            // Removed only when the tile entity at that spot is of type T. It is unloaded before
            // it leaves the map.
            if (tileEntities.TryGetValue(_localPos, out te) && te is T)
            {
                te.OnUnload(_world);
                tileEntities.Remove(_localPos);
            }
        }
    }

    public List<TileEntity> GetTileEntities()
    {
        // Returns a copy, so callers can iterate it without holding the lock.
        lock (tileEntities)
            return new List<TileEntity>(tileEntities.Values);
    }

    /// <summary>
    /// An entity that is created when the chunk is next loaded into a world.
    /// </summary>
    public void AddEntityStub(EntityCreationData _ecd)
    {
        lock (entityStubs)
            entityStubs.Add(_ecd);
    }

    /// <summary>
    /// The entity stubs, handed over once: the chunk keeps none of them.
    /// </summary>
    public List<EntityCreationData> TakeEntityStubs()
    {
        lock (entityStubs)
        {
            List<EntityCreationData> list = new List<EntityCreationData>(entityStubs);
            entityStubs.Clear();
            return list;
        }
    }

    public void GetEntitiesInBounds(Type _type, Bounds _bb, List<Entity> _list)
    {
        // Entity slices are 16 blocks high, so a box from y 20 to 40 searches slices 1 and 2.
        // Values outside the column are clamped to the end slices.
        int min = Mathf.Clamp((int)_bb.min.y >> 4, 0, entityLists.Length - 1);
        int max = Mathf.Clamp((int)_bb.max.y >> 4, 0, entityLists.Length - 1);
        for (int i = min; i <= max; i++)
        {
            foreach (Entity e in entityLists[i])
            {
                // An entity matches when its type derives from _type and its position lies inside
                // the box. Matches are added to _list, which is not cleared first.
                if (_type.IsAssignableFrom(e.GetType()) && _bb.Contains(e.GetPosition()))
                    _list.Add(e);
            }
        }
    }

    public void OnUnload(World _world)
    {
        foreach (TileEntity te in GetTileEntities())
            te.OnUnload(_world);
        // Its creatures leave the world with it, kept as stubs until it is loaded again: left
        // behind without their ground they would fall for ever.
        for (int i = 0; i < entityLists.Length; i++)
        {
            // A copy is walked, so the loop does not depend on the list staying unchanged while
            // entities are removed from the world.
            foreach (Entity e in entityLists[i].ToArray())
            {
                // Only entities that are saved to file become stubs and are removed; all others
                // stay in the lists.
                if (e.IsSavedToFile())
                {
                    AddEntityStub(new EntityCreationData(e));
                    _world.RemoveEntity(e.entityId);
                }
            }
        }
    }

    /// <summary>
    /// All eight neighbours are there.
    /// </summary>
    public static bool NeighbourChunksLoaded(Chunk[] _neighbours)
    {
        foreach (Chunk c in _neighbours)
        {
            if (c == null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// All eight neighbours are there and none is being disposed.
    /// </summary>
    public static bool NeighbourChunksDecorated(Chunk[] _neighbours)
    {
        foreach (Chunk c in _neighbours)
        {
            if (c == null || c.IsDisposed)
                return false;
        }
        return true;
    }

    /// <summary>
    /// All eight neighbours are there and have their light.
    /// </summary>
    public static bool NeighbourChunksLit(Chunk[] _neighbours)
    {
        foreach (Chunk c in _neighbours)
        {
            // A neighbour counts as lit here once it no longer needs decoration.
            if (c == null || c.NeedsDecoration)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Copies the terrain of _src (each column up to its terrain height) into _dst.
    /// </summary>
    public static void ToTerrain(Chunk _src, Chunk _dst)
    {
        for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++)
        {
            for (int z = 0; z < WorldAccess.ChunkBlockZDim; z++)
            {
                int h = _src.TerrainHeight[x, z];
                // Copies y 0 up to and including the terrain height with SetBlockRaw, which skips
                // the height map, so the height is set explicitly below. Blocks above that height
                // in _dst stay as they were.
                for (int y = 0; y <= h; y++)
                    _dst.SetBlockRaw(x, y, z, _src.GetBlock(x, y, z));
                _dst.SetHeight(x, z, (byte)h);
                _dst.TerrainHeight[x, z] = (byte)h;
                _dst.SetBlockBiomeId(x, z, _src.GetBlockBiomeId(x, z));
            }
        }
    }

    /// <summary>
    /// Disk form: coordinates, heights, biomes, the layers (with light) and the tile entities.
    /// </summary>
    public void save(BinaryWriter _bw, byte[] _tempSaveBuf)
    {
        writeData(_bw, _tempSaveBuf, false);
        // Only the disk form clears NeedsSaving; network writes leave it set.
        NeedsSaving = false;
    }

    public void load(BinaryReader _br, uint _version)
    {
        readData(_br, _version, false);
    }

    /// <summary>
    /// Network form: as on disk, without the light.
    /// </summary>
    public void write(BinaryWriter _bw, byte[] _tempSaveBuf)
    {
        writeData(_bw, _tempSaveBuf, true);
    }

    public void read(BinaryReader _br, uint _version)
    {
        readData(_br, _version, true);
    }

    private void writeData(BinaryWriter _bw, byte[] _buf, bool _bNetwork)
    {
        _bw.Write(X);
        _bw.Write(Y);
        _bw.Write(Z);
        // The field order here is the format, and readData reads in exactly this order.
        _bw.Write(heightMap);
        for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++)
            for (int z = 0; z < WorldAccess.ChunkBlockZDim; z++)
                _bw.Write(TerrainHeight[x, z]);
        _bw.Write(biomeIds);
        _bw.Write(NeedsDecoration);
        for (int y = 0; y < layers.Length; y++)
        {
            // Each layer gets a presence flag, so an empty layer costs one byte.
            _bw.Write(layers[y] != null);
            if (layers[y] != null)
                layers[y].Write(_bw, null, _bNetwork, _buf);
        }
        lock (entityStubs)
        {
            _bw.Write(entityStubs.Count);
            foreach (EntityCreationData ecd in entityStubs)
                ecd.write(_bw);
        }
        List<TileEntity> tes = GetTileEntities();
        _bw.Write(tes.Count);
        foreach (TileEntity te in tes)
            te.write(_bw);
    }

    private void readData(BinaryReader _br, uint _version, bool _bNetwork)
    {
        X = _br.ReadInt32();
        Y = _br.ReadInt32();
        Z = _br.ReadInt32();
        _br.Read(heightMap, 0, heightMap.Length);
        for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++)
            for (int z = 0; z < WorldAccess.ChunkBlockZDim; z++)
                TerrainHeight[x, z] = _br.ReadByte();
        _br.Read(biomeIds, 0, biomeIds.Length);
        NeedsDecoration = _br.ReadBoolean();
        // One scratch buffer is reused for every layer read.
        byte[] buf = new byte[ChunkBlockStore.GetSaveBufferSize()];
        for (int y = 0; y < layers.Length; y++)
        {
            // Every old layer goes back to the pool, so a layer absent from the stream ends up
            // null.
            if (layers[y] != null)
            {
                layerPool.FreeSync(layers[y]);
                layers[y] = null;
            }
            if (!_br.ReadBoolean())
                continue;
            ChunkBlockStore layer = layerPool.AllocSync(true);
            layer.Read(_br, null, _version, _bNetwork, buf);
            // Block counts are rebuilt only when the block table is loaded.
            if (Block.Blocks != null)
                layer.RecountBlocks();
            layers[y] = layer;
        }
        // Without stored light the sun is worked out again and the chunk lit by the world.
        if (_bNetwork || _version <= 8)
        {
            RefreshSunlight();
            // This overrides the decoration flag read from the stream.
            NeedsDecoration = true;
        }
        int count = _br.ReadInt32();
        // Stubs and tile entities that are read replace those held before rather than adding to
        // them.
        entityStubs.Clear();
        for (int i = 0; i < count; i++)
        {
            EntityCreationData ecd = new EntityCreationData();
            ecd.read(_br);
            entityStubs.Add(ecd);
        }
        count = _br.ReadInt32();
        tileEntities.Clear();
        for (int i = 0; i < count; i++)
        {
            TileEntity te = TileEntity.read(_br, this);
            tileEntities[te.localChunkPos] = te;
        }
        // Stability is not part of the stream; it is worked out again from the blocks just read.
        ResetStability();
    }

    public override string ToString()
    {
        return "Chunk(" + X + ", " + Z + ")";
    }
}
