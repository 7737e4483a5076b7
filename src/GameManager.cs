using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game scene's manager: starts the world (static data, world, chunk provider) and saves it
/// when the game ends.
/// </summary>
public class GameManager : MonoBehaviour, IGameManager
{
    public static bool IsDedicatedServer;
    public static bool IsPhysicsEnabled = true;
    public static bool IsGameStarted;

    public World world;
    public Texture2D[] textureAtlasesDiffuse;
    public Texture2D[] textureAtlasesNormal;
    public Texture2D textureCracks;

    private IChunkProvider chunkProvider;
    private WorldFileHeader worldHeader;

    public World World { get { return world; } }
    public GameStatsManager gameStatsManager = new GameStatsManager();

    protected void Awake()
    {
        IsDedicatedServer = GamePrefs.GetBool(EnumGamePrefs.DedicatedServer);
    }

    protected void Start()
    {
        if (world == null)
            StartGame();
    }

    /// <summary>
    /// A server starts its saved game, or a new one from the world's header or seed; a client's
    /// world gets its chunks from the server.
    /// </summary>
    public void StartGame()
    {
        WorldStaticData.Init(false, textureAtlasesDiffuse ?? blankTextures(), textureAtlasesNormal ?? blankTextures(), textureCracks ?? new Texture2D(1, 1));
        world = new World(this, null, new WorldChunkCache(), null, false);
        world.isRemote = Network.isClient;
        if (!world.IsRemote())
        {
            string worldName = GamePrefs.GetString(EnumGamePrefs.GameWorld);
            string headerPath = WorldUtils.GetSaveGameDir() + "/main.ttw";
            if (!File.Exists(headerPath))
                createGame(worldName);
            worldHeader = new WorldFileHeader();
            worldHeader.Load(headerPath);
            world.SetSeed(worldHeader.seed);
            world.worldTime = worldHeader.worldTime;
            EntityFactory.nextEntityID = worldHeader.nextEntityID;
            chunkProvider = new ChunkProviderDisc(worldHeader, worldName, GamePrefs.GetString(EnumGamePrefs.GameName));
            world.ChunkProvider = chunkProvider;
            chunkProvider.Init(world);
            loadSpawnChunks();
            Debug.Log("World '" + worldName + "' started with " + world.ChunkCache.Count() + " chunks, seed " + world.Seed);
        }
        IsGameStarted = true;
    }

    /// <summary>
    /// A world without a header gets one with a seed from its name; the game's save starts as a
    /// copy of the world's header.
    /// </summary>
    private void createGame(string _worldName)
    {
        string worldHeaderPath = GameUtils.GetDataPath("Data/Worlds") + "/" + _worldName + "/main.ttw";
        if (!File.Exists(worldHeaderPath))
        {
            WorldFileHeader header = new WorldFileHeader();
            foreach (char c in _worldName)
                header.seed = header.seed * 31 + c;
            header.Save(worldHeaderPath);
        }
        WorldUtils.InitializeWorldSave();
    }

    /// <summary>
    /// A finite world loads whole; an endless one the chunks within the view distance of the
    /// spawn at the origin.
    /// </summary>
    private void loadSpawnChunks()
    {
        Vector2i min = world.ChunkMinPos, max = world.ChunkMaxPos;
        if (min == Vector2i.zero && max == Vector2i.zero)
        {
            int r = GamePrefs.GetInt(EnumGamePrefs.OptionsChunksViewDim) / 2;
            min = new Vector2i(-r, -r);
            max = new Vector2i(r, r);
        }
        for (int x = min.x; x <= max.x; x++)
        {
            for (int z = min.y; z <= max.y; z++)
                chunkProvider.GetChunk(x, z);
        }
    }

    /// <summary>
    /// Writes the header (main.ttw) and every changed chunk of the game.
    /// </summary>
    public void SaveWorld()
    {
        if (chunkProvider == null)
            return;
        worldHeader.SetFrom(world, chunkProvider);
        worldHeader.Save(WorldUtils.GetSaveGameDir() + "/main.ttw");
        chunkProvider.SaveAll();
        Debug.Log("World saved to " + WorldUtils.GetSaveGameDir());
    }

    private void saveAndCleanup()
    {
        if (!IsGameStarted)
            return;
        IsGameStarted = false;
        SaveWorld();
        if (chunkProvider != null)
            chunkProvider.Cleanup();
        chunkProvider = null;
    }

    /// <summary>
    /// Saves the world and ends the program.
    /// </summary>
    public void Shutdown()
    {
        saveAndCleanup();
        Application.Quit();
    }

    protected void OnApplicationQuit()
    {
        saveAndCleanup();
    }

    protected void OnDestroy()
    {
        saveAndCleanup();
    }

    /// <summary>
    /// Applies block changes to the world.
    /// </summary>
    public void SetBlocksRPC(List<BlockPosType> _blocks)
    {
        foreach (BlockPosType bpt in _blocks)
            world.SetBlock(bpt.pos, bpt.blockValue, bpt.updateLight, true);
    }

    public void DropEntityItemServer(int _itemRawData, int _count, Vector3 _pos, Vector3 _rotation, Vector3 _randomPosAdd, float _lifetime, int _entityId, int _slot)
    {
        EntityItem item = new GameObject("Item").AddComponent<EntityItem>();
        item.itemStack = new ItemStack(new ItemValue(_itemRawData), _count);
        item.lifetime = _lifetime;
        item.transform.rotation = Quaternion.Euler(_rotation);
        item.SetPosition(_pos + new Vector3(Random.Range(-_randomPosAdd.x, _randomPosAdd.x), Random.Range(-_randomPosAdd.y, _randomPosAdd.y), Random.Range(-_randomPosAdd.z, _randomPosAdd.z)));
        world.SpawnEntityInWorld(item, false);
    }

    /// <summary>
    /// Shows the effect here, unless this is a dedicated server, which shows nothing.
    /// </summary>
    public void SpawnParticleEffect(ParticleEffect _pe, bool _bSendToClients, int _entityIdThatCaused)
    {
        if (IsDedicatedServer || _pe.name == null)
            return;
        Transform t = ParticleEffect.GetDynamicParticleEffect(_pe.name);
        if (t != null)
            Object.Instantiate(t, _pe.pos, _pe.rot);
    }

    /// <summary>
    /// Blasts after the delay: blocks along the rays are damaged or cleared (chaining explosives),
    /// then entities in range are hurt.
    /// </summary>
    public void ExplosionServer(Vector3 _pos, Quaternion _rot, int _particleIndex, int _blockRadius, int _entityRadius, int _entityId, float _delay)
    {
        StartCoroutine(explodeAfter(_pos, _blockRadius, _entityRadius, _entityId, _delay));
    }

    private IEnumerator explodeAfter(Vector3 _pos, int _blockRadius, int _entityRadius, int _entityId, float _delay)
    {
        if (_delay > 0f)
            yield return new WaitForSeconds(_delay);
        Explosion explosion = new Explosion(world, _pos, _blockRadius, _entityRadius, _entityId);
        explosion.ExplodeBlocks();
        SetBlocksRPC(new List<BlockPosType>(explosion.ChangedBlocks.Values));
        explosion.DamageEntities();
    }

    private Dictionary<Vector3i, Transform> blockParticleEffects = new Dictionary<Vector3i, Transform>();

    public bool HasBlockParticleEffect(Vector3i _blockPos)
    {
        return blockParticleEffects.ContainsKey(_blockPos);
    }

    /// <summary>
    /// One effect per block; a dedicated server only keeps the record.
    /// </summary>
    public void SpawnBlockParticleEffect(Vector3i _blockPos, ParticleEffect _pe)
    {
        Transform t = IsDedicatedServer ? null : ParticleEffect.GetDynamicParticleEffect(_pe.name);
        blockParticleEffects[_blockPos] = (t != null) ? (Transform)Object.Instantiate(t, _pe.pos, _pe.rot) : null;
    }

    public void RemoveBlockParticleEffect(Vector3i _blockPos)
    {
        Transform t;
        if (blockParticleEffects.TryGetValue(_blockPos, out t))
        {
            if (t != null)
                Object.Destroy(t.gameObject);
            blockParticleEffects.Remove(_blockPos);
        }
    }

    /// <summary>
    /// The loot container at the block loses its contents.
    /// </summary>
    public void LootContainerSetEmptyServer(int _x, int _y, int _z)
    {
        LootContainer2 container = world.GetTileEntity(new Vector3i(_x, _y, _z)) as LootContainer2;
        if (container == null)
            return;
        for (int i = 0; i < container.items.Length; i++)
            container.UpdateSlot(i, ItemStack.Empty);
    }

    /// <summary>
    /// The contents of the loot container at the block drop into the world, credited to the entity.
    /// </summary>
    public void DropContentOfLootContainer(int _x, int _y, int _z, int _entityId)
    {
        LootContainer2 container = world.GetTileEntity(new Vector3i(_x, _y, _z)) as LootContainer2;
        if (container == null)
            return;
        foreach (ItemStack stack in container.items)
        {
            if (!stack.IsEmpty())
                DropEntityItemServer((int)stack.itemValue.rawData, stack.count, new Vector3(_x + 0.5f, _y + 0.5f, _z + 0.5f), Vector3.zero, new Vector3(0.5f, 0f, 0.5f), ItemClass.list[stack.itemValue.type].GetLifetimeOnDrop(), _entityId, -1);
        }
        LootContainerSetEmptyServer(_x, _y, _z);
    }

    /// <summary>
    /// A spawn point block is gone: no player spawns there any more.
    /// </summary>
    public void SpawnPointRemoved(int _x, int _y, int _z)
    {
        foreach (EntityPlayer player in world.Players.list)
            player.SpawnPoints.Remove(new Vector3i(_x, _y, _z));
    }

    public NetworkView GetRPCNetworkView()
    {
        return GetComponent<NetworkView>() ?? gameObject.AddComponent<NetworkView>();
    }

    /// <summary>
    /// The sound plays from the entity's object; a dedicated server plays nothing.
    /// </summary>
    public void PlaySoundAtEntity(int _entityId, string _audioClip, bool _bLocalOnly)
    {
        Entity entity = world.GetEntity(_entityId);
        if (IsDedicatedServer || entity == null)
            return;
        AudioSource source = entity.GetComponent<AudioSource>() ?? entity.gameObject.AddComponent<AudioSource>();
        source.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + _audioClip));
    }

    private static Texture2D[] blankTextures()
    {
        Texture2D[] arr = new Texture2D[AtlasRegistry.TerrainIndex + 1];
        for (int i = 0; i < arr.Length; i++)
            arr[i] = new Texture2D(1, 1);
        return arr;
    }
}
