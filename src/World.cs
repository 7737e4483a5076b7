using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running world: its chunks (through the chunk cache), entities, clock and seed.
/// </summary>
public class World : WorldAccess, IChunkAccess, IBlockAccess
{
    public WorldChunkCache ChunkCache;
    public IChunkProvider ChunkProvider;
    public ulong worldTime;
    public int Seed;
    public bool isRemote;
    public bool isEditor;
    public bool IsLoading;
    public int LevelBlockYDim = WorldAccess.ChunkBlockYDim;
    /// <summary>
    /// Chunk bounds of a finite world (x and y hold chunk x and z), both inclusive; zero for an
    /// endless one.
    /// </summary>
    public Vector2i ChunkMinPos;
    public Vector2i ChunkMaxPos;

    public Dictionary<int, Entity> Entities = new Dictionary<int, Entity>();

    /// <summary>
    /// The world's spawn positions for players.
    /// </summary>
    public SpawnPointList MainChunkCluster = new SpawnPointList();
    public DictionaryList<int, EntityPlayer> Players = new DictionaryList<int, EntityPlayer>();
    public EntityPlayer localPlayer;
    private SpawnPointList exploredRespawnPoints = new SpawnPointList();

    /// <summary>
    /// The world's spawn positions whose chunk has been loaded here (the map shows them).
    /// </summary>
    public SpawnPointList ExploredRespawnPoints
    {
        get
        {
            foreach (SpawnPoint sp in MainChunkCluster)
                if (!exploredRespawnPoints.Contains(sp) && GetChunkFromWorldPos(sp.spawnPosition.ToBlockPos()) != null)
                    exploredRespawnPoints.Add(sp);
            return exploredRespawnPoints;
        }
    }

    public AudioManager audioManager = new AudioManager();
    public int localPlayerId = Entity.InvalidEntityId;

    private GameManager gameManager;
    private BlockTickManager blockTickManager;
    private LightProcessor lightProcessor;
    /// <summary>
    /// The world's ticks; its fraction (FractionalTicks) is the part of the next tick already passed.
    /// </summary>
    public TickAccumulator worldTicks;
    /// <summary>
    /// The sky light (0..15) of the last sky update.
    /// </summary>
    public int skyLight = 15;
    private System.Random rand = new System.Random();

    public World(GameManager _gameManager, EntityPlayer _localPlayer, WorldChunkCache _chunkCache, IChunkProvider _chunkProvider, bool _bEditor)
    {
        gameManager = _gameManager;
        localPlayer = _localPlayer;
        ChunkCache = _chunkCache;
        ChunkProvider = _chunkProvider;
        isEditor = _bEditor;
        blockTickManager = new BlockTickManager(this);
        lightProcessor = new LightProcessor(this);
    }

    public static Vector3i WorldToBlockPos(Vector3 _pos)
    {
        return new Vector3i(Mathf.FloorToInt(_pos.x), Mathf.FloorToInt(_pos.y), Mathf.FloorToInt(_pos.z));
    }

    public static Vector3i worldToBlockPos(Vector3 _pos)
    {
        return WorldToBlockPos(_pos);
    }

    /// <summary>
    /// The chunk coordinate of a block coordinate (floored, so -1 is in chunk -1).
    /// </summary>
    public static int toChunkXZ(int _v)
    {
        return _v >> WorldAccess.ChunkBlockXPow;
    }

    /// <summary>
    /// The coordinate inside its chunk of a block coordinate.
    /// </summary>
    public static int toBlockXZ(int _v)
    {
        return _v & WorldAccess.ChunkBlockXMask;
    }

    public static int ToBlockXZ(int _v)
    {
        return toBlockXZ(_v);
    }

    public static int ToBlockY(int _v)
    {
        return _v & WorldAccess.ChunkBlockYDimM1;
    }

    /// <summary>
    /// The bottom centre of a block.
    /// </summary>
    public static Vector3 blockToTransformPos(Vector3i _pos)
    {
        return new Vector3(_pos.x + 0.5f, _pos.y, _pos.z + 0.5f);
    }

    public override bool IsRemote()
    {
        return isRemote;
    }

    public override bool IsEditor()
    {
        return isEditor;
    }

    public override System.Random GetRand()
    {
        return rand;
    }

    public void SetSeed(int _seed)
    {
        Seed = _seed;
        rand = new System.Random(_seed);
    }

    public override GameManager GetGameManager()
    {
        return gameManager;
    }

    public override BlockTickManager GetWBT()
    {
        return blockTickManager;
    }

    /// <summary>
    /// Sky brightness 0..1 from the sun's height: full from well before noon to well after, none
    /// at night.
    /// </summary>
    public float GetSkyBrightness(float _partialTicks)
    {
        float angle = WorldEnvironment.GetSmoothedDayTime(worldTime, _partialTicks) * Mathf.PI * 2f;
        return Mathf.Clamp01(Mathf.Cos(angle) * 2f + 0.5f);
    }

    /// <summary>
    /// The sky light level, 4 at night to 15 by day.
    /// </summary>
    public int GetSkyLight(float _partialTicks)
    {
        return 4 + (int)(GetSkyBrightness(_partialTicks) * 11f);
    }

    /// <summary>
    /// The sun is above the horizon.
    /// </summary>
    public bool IsDaytime()
    {
        return Mathf.Cos(WorldEnvironment.GetSmoothedDayTime(worldTime, 0f) * Mathf.PI * 2f) > 0f;
    }

    public Color GetCloudColor(float _partialTicks)
    {
        return skyTinted(1f, 1f, 1f, _partialTicks);
    }

    public Color GetLevelBorderColor(float _partialTicks)
    {
        return skyTinted(0.5f, 0.55f, 0.6f, _partialTicks);
    }

    public Color GetWaterColor(float _partialTicks)
    {
        return skyTinted(0.1f, 0.3f, 0.5f, _partialTicks);
    }

    /// <summary>
    /// A colour darkened to a tenth at night.
    /// </summary>
    private Color skyTinted(float _r, float _g, float _b, float _partialTicks)
    {
        float v = 0.1f + 0.9f * GetSkyBrightness(_partialTicks);
        return new Color(_r * v, _g * v, _b * v, 1f);
    }

    public Chunk GetChunk(int _chunkX, int _chunkY, int _chunkZ)
    {
        return ChunkCache.GetChunkSync(WorldChunkCache.makeKey(_chunkX, _chunkZ));
    }

    public Chunk GetChunk(int _chunkX, int _chunkZ)
    {
        return ChunkCache.GetChunkSync(WorldChunkCache.makeKey(_chunkX, _chunkZ));
    }

    public override Chunk GetChunkFromWorldPos(int _x, int _y, int _z)
    {
        return GetChunk(toChunkXZ(_x), toChunkXZ(_z));
    }

    public Chunk GetChunkFromWorldPos(Vector3i _pos)
    {
        return GetChunkFromWorldPos(_pos.x, _pos.y, _pos.z);
    }

    /// <summary>
    /// Fills the eight chunks around _chunk, null where one is not loaded.
    /// </summary>
    public void GetNeighborChunks(Chunk _chunk, Chunk[] _neighbours)
    {
        int i = 0;
        for (int dx = -1; dx <= 1; dx++)
        {
            for (int dz = -1; dz <= 1; dz++)
            {
                if (dx != 0 || dz != 0)
                    _neighbours[i++] = GetChunk(_chunk.X + dx, _chunk.Z + dz);
            }
        }
    }

    /// <summary>
    /// Every chunk touching the block box is loaded.
    /// </summary>
    public bool IsChunkAreaLoaded(int _minX, int _minY, int _minZ, int _maxX, int _maxY, int _maxZ)
    {
        for (int cx = toChunkXZ(_minX); cx <= toChunkXZ(_maxX); cx++)
        {
            for (int cz = toChunkXZ(_minZ); cz <= toChunkXZ(_maxZ); cz++)
            {
                if (GetChunk(cx, cz) == null)
                    return false;
            }
        }
        return true;
    }

    public override BlockValue GetBlock(int _x, int _y, int _z)
    {
        if (_y < 0 || _y >= WorldAccess.ChunkBlockYDim)
            return BlockValue.Air;
        Chunk c = GetChunkFromWorldPos(_x, _y, _z);
        return c == null ? BlockValue.Air : c.GetBlock(toBlockXZ(_x), _y, toBlockXZ(_z));
    }

    public void SetBlock(Vector3i _pos, BlockValue _bv)
    {
        SetBlock(_pos, _bv, true, true);
    }

    /// <summary>
    /// Sets the block in its chunk (the chunk tells the new block it was added); with _bNotify the
    /// old block is told it was removed (or the block that its value changed) and the six
    /// neighbours of the change. OnBlockAdded is the block's tick, not run here. The chunk and
    /// neighbours on its edge are rebuilt, and with _updateLight relit.
    /// </summary>
    public void SetBlock(Vector3i _pos, BlockValue _bv, bool _updateLight, bool _bNotify)
    {
        Chunk c = GetChunkFromWorldPos(_pos);
        if (c == null || _pos.y < 0 || _pos.y >= WorldAccess.ChunkBlockYDim)
            return;
        int x = toBlockXZ(_pos.x), z = toBlockXZ(_pos.z);
        BlockValue old = c.GetBlock(x, _pos.y, z);
        if (old.Equals(_bv))
            return;
        c.SetBlock(this, x, _pos.y, z, _bv);
        updateStability(c, x, _pos.y, z);
        c.NeedsRegeneration = true;
        if (_updateLight)
        {
            c.NeedsLightCalculation = true;
            lightProcessor.RefreshSunlightAtLocalPos(c, x, z, true, true);
            lightProcessor.RefreshLightAtLocalPos(c, x, _pos.y, z, Chunk.LIGHT_TYPE.SUN);
            lightProcessor.RefreshLightAtLocalPos(c, x, _pos.y, z, Chunk.LIGHT_TYPE.BLOCK);
        }
        foreach (Vector3i dir in Vector3i.AllDirections)
        {
            Chunk n = GetChunkFromWorldPos(_pos + dir);
            if (n != null && n != c)
                n.NeedsRegeneration = true;
        }
        if (!_bNotify || Block.Blocks == null)
            return;
        if (old.type != _bv.type)
        {
            Block.Blocks[old.type].OnBlockRemoved(this, _pos.x, _pos.y, _pos.z, old);
        }
        else
        {
            Block.Blocks[_bv.type].OnBlockValueChanged(this, _pos.x, _pos.y, _pos.z, old, _bv);
        }
        foreach (Vector3i dir in Vector3i.AllDirections)
        {
            Vector3i npos = _pos + dir;
            BlockValue nbv = GetBlock(npos);
            if (nbv.type != 0)
                Block.Blocks[nbv.type].OnNeighborBlockChanged(this, npos, _bv, old, _pos);
        }
    }

    /// <summary>
    /// As Chunk.ResetStability has it, a block is anchored (15) while the column under it is
    /// unbroken down to the bottom, else 0: a change anchors or frees the blocks from it up.
    /// </summary>
    private void updateStability(Chunk _c, int _x, int _y, int _z)
    {
        byte stability = (byte)(_c.GetBlock(_x, _y, _z).type != 0 && (_y == 0 || _c.GetStability(_x, _y - 1, _z) == 15) ? 15 : 0);
        _c.SetStability(_x, _y, _z, stability);
        for (int y = _y + 1; y < WorldAccess.ChunkBlockYDim && _c.GetBlock(_x, y, _z).type != 0; y++)
            _c.SetStability(_x, y, _z, stability);
    }

    /// <summary>
    /// A block change that the game sends to every client; without a game it is set here only.
    /// </summary>
    public override void SetBlockRPC(Vector3i _pos, BlockValue _bv)
    {
        if (gameManager != null)
            gameManager.SetBlocksRPC(new List<BlockPosType> { new BlockPosType(_pos, _bv, true) });
        else
            SetBlock(_pos, _bv);
    }

    public override void AddFallingBlock(int _x, int _y, int _z, bool _bFromGravity)
    {
        BlockValue bv = GetBlock(_x, _y, _z);
        int y = _y;
        while (y > 0 && GetBlock(_x, y - 1, _z).type == 0)
            y--;
        if (y == _y)
            return;
        SetBlockRPC(new Vector3i(_x, _y, _z), BlockValue.Air);
        SetBlockRPC(new Vector3i(_x, y, _z), bv);
    }

    /// <summary>
    /// The smoothing offsets of the eight corners of the block, as the chunk meshes draw them.
    /// </summary>
    public void GetDisplacedBlock(Vector3i _pos, Vector3[] _displacement)
    {
        System.Array.Clear(_displacement, 0, _displacement.Length);
        Chunk c = GetChunkFromWorldPos(_pos);
        ChunkCacheNeighborChunks nc = new ChunkCacheNeighborChunks(this);
        if (!GameConstants.smoothTerrain || c == null || !nc.Init(c))
            return;
        ChunkCacheNeighborBlocks nb = new ChunkCacheNeighborBlocks();
        nb.Init(nc, toBlockXZ(_pos.x), toBlockXZ(_pos.z));
        for (int i = 0; i < _displacement.Length; i++)
            _displacement[i] = VertexOffsetHelper.GetCornerOffset(nb, _pos.ToVector3(), BlockShapeCube.Cube[i]);
    }

    public TileEntity GetTileEntity(Vector3i _pos)
    {
        Chunk c = GetChunkFromWorldPos(_pos);
        return c == null ? null : c.GetTileEntity(new Vector3i(toBlockXZ(_pos.x), _pos.y, toBlockXZ(_pos.z)));
    }

    /// <summary>The tile entity that belongs to the entity, in any loaded chunk.</summary>
    public TileEntity GetTileEntity(int _entityId)
    {
        foreach (Chunk c in ChunkCache.GetChunkArray())
        {
            TileEntity te = c.GetTileEntity(_entityId);
            if (te != null)
                return te;
        }
        return null;
    }

    public override Entity GetEntity(int _entityId)
    {
        Entity e;
        lock (Entities)
            return Entities.TryGetValue(_entityId, out e) ? e : null;
    }

    public EntityPlayer GetLocalPlayer()
    {
        return localPlayer;
    }

    /// <summary>
    /// Adds the entity under its id, giving it the next free id first if it has none.
    /// </summary>
    public void SpawnEntityInWorld(Entity _entity, bool _bFromNetwork)
    {
        if (_entity.entityId == Entity.InvalidEntityId)
            _entity.entityId = EntityFactory.nextEntityID++;
        _entity.world = this;
        _entity.serverPos = new Vector3i(_entity.position * 32f);
        if (_bFromNetwork)
            _entity.isEntityRemote = true;
        lock (Entities)
            Entities[_entity.entityId] = _entity;
        updateEntityChunk(_entity);
        EntityPlayer player = _entity as EntityPlayer;
        if (player != null)
            Players.Add(_entity.entityId, player);
        Entity2 living = _entity as Entity2;
        if (living != null)
            living.OnAddedToWorld();
        if (gameManager != null && Network.isServer)
            ConnectionManager.Instance.SendEntityPackage(_entity, new EntitySpawnPackage(new EntityCreationData(_entity)));
    }

    /// <summary>
    /// The column's height in its chunk (0 where no chunk is loaded).
    /// </summary>
    public int GetHeight(int _x, int _z)
    {
        Chunk c = GetChunkFromWorldPos(_x, 0, _z);
        return c == null ? 0 : c.GetHeight(toBlockXZ(_x), toBlockXZ(_z));
    }

    /// <summary>
    /// Runs one tick of every entity.
    /// </summary>
    public void TickEntities()
    {
        List<Entity> list;
        lock (Entities)
            list = new List<Entity>(Entities.Values);
        foreach (Entity e in list)
        {
            if (e != null && e.world == this)
            {
                e.OnUpdateEntity();
                updateEntityChunk(e);
            }
        }
    }

    /// <summary>
    /// The entity stands in its chunk's list of the 16-block slice it is in, where the chunk's
    /// entities are found, saved and unloaded. A saved one that steps from its chunk to where none
    /// is loaded waits with the level's pending entities until that chunk loads.
    /// </summary>
    private void updateEntityChunk(Entity _e)
    {
        Chunk c = _e.world == this ? GetChunkFromWorldPos(WorldToBlockPos(_e.position)) : null;
        if (c == null && _e.chunkEntities != null && _e.IsSavedToFile() && gameManager != null && gameManager.entityDecorator != null)
        {
            gameManager.entityDecorator.AddPendingEntity(new EntityCreationData(_e));
            RemoveEntity(_e.entityId);
            return;
        }
        List<Entity> list = c == null ? null : c.entityLists[Mathf.Clamp((int)_e.position.y >> 4, 0, c.entityLists.Length - 1)];
        if (list == _e.chunkEntities && (list == null || list.Contains(_e)))
            return;
        if (_e.chunkEntities != null)
            _e.chunkEntities.Remove(_e);
        _e.chunkEntities = list;
        if (list != null)
            list.Add(_e);
    }

    /// <summary>
    /// The nearest living player within _maxDistance of the entity, other than itself.
    /// </summary>
    public EntityPlayer GetClosestPlayer(Entity _entity, float _maxDistance)
    {
        EntityPlayer closest = null;
        float best = _maxDistance * _maxDistance;
        foreach (EntityPlayer player in Players.list)
        {
            float d = player.GetDistanceSq(_entity);
            if (player != _entity && player.IsAlive() && d < best)
            {
                closest = player;
                best = d;
            }
        }
        return closest;
    }

    /// <summary>
    /// The entities of the type (or a subtype) whose position lies in the box.
    /// </summary>
    public List<Entity> GetEntitiesInBounds(Type _type, Bounds _bb)
    {
        List<Entity> list = new List<Entity>();
        lock (Entities)
        {
            foreach (Entity e in Entities.Values)
            {
                if ((_type == null || _type.IsInstanceOfType(e)) && _bb.Contains(e.GetPosition()))
                    list.Add(e);
            }
        }
        return list;
    }

    /// <summary>
    /// A random place in the loaded chunks to stand on: the top of a column, on a solid block,
    /// with two cells of air above it.
    /// </summary>
    public bool FindRandomSpawnPointEverywhere(out int _x, out int _y, out int _z)
    {
        Chunk[] chunks = ChunkCache.GetChunkArray();
        for (int i = 0; i < 10 && chunks.Length > 0; i++)
        {
            Chunk c = chunks[rand.Next(chunks.Length)];
            _x = (c.X << WorldAccess.ChunkBlockXPow) + rand.Next(WorldAccess.ChunkBlockXDim);
            _z = (c.Z << WorldAccess.ChunkBlockXPow) + rand.Next(WorldAccess.ChunkBlockZDim);
            if (findGround(_x, _z, out _y))
                return true;
        }
        _x = _y = _z = 0;
        return false;
    }

    /// <summary>
    /// The cell above the highest block of the column, if that block is solid ground and two
    /// cells of air lie above it.
    /// </summary>
    public bool findGround(int _x, int _z, out int _y)
    {
        _y = WorldAccess.ChunkBlockYDim - 3;
        while (_y > 0 && GetBlock(_x, _y, _z).type == 0)
            _y--;
        BlockValue ground = GetBlock(_x, _y, _z);
        _y++;
        return ground.type != 0 && !Block.Blocks[ground.type].Material.IsLiquid && Block.Blocks[ground.type].IsSolid && GetBlock(_x, _y + 1, _z).type == 0;
    }

    public void RemoveEntity(int _entityId)
    {
        Entity e;
        lock (Entities)
        {
            if (!Entities.TryGetValue(_entityId, out e))
                return;
            Entities.Remove(_entityId);
        }
        Players.Remove(_entityId);
        if (e != null && e.chunkEntities != null)
            e.chunkEntities.Remove(e);
        if (e != null)
            UnityEngine.Object.Destroy(e.gameObject);
        if (e != null && gameManager != null && Network.isServer)
            ConnectionManager.Instance.SendEntityPackage(e, new EntityDestroyPackage(_entityId));
    }
}
