using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game scene's manager: starts the world (static data, world, chunk provider) and saves it
/// when the game ends.
/// </summary>
public class GameManager : MonoBehaviour, IGameManager, IChunkGameObjectCreator, INetConnectionCallbacks, IChunkCallback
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
    public DynamicEntityDecorator entityDecorator;

    public World World { get { return world; } }

    /// <summary>
    /// The world is being edited, not played.
    /// </summary>
    public bool IsEditMode()
    {
        return world != null && world.IsEditor();
    }

    public GameStatsManager gameStatsManager = new GameStatsManager();

    protected void Awake()
    {
        IsDedicatedServer = GamePrefs.GetBool(EnumGamePrefs.DedicatedServer);
        registerWindows();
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
        m_ChunkManager = new ChunkManager(this);
        world = new World(this, null, m_ChunkManager.ChunkCache, null, false);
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
            ChunkProviderDisc provider = new ChunkProviderDisc(worldHeader, worldName, GamePrefs.GetString(EnumGamePrefs.GameName));
            chunkProvider = provider;
            world.ChunkProvider = chunkProvider;
            chunkProvider.Init(world);
            entityDecorator = new DynamicEntityDecorator(world);
            world.ChunkCache.AddChunkCallback(this);
            entityDecorator.Load(getSavesDir(), GamePrefs.GetString(EnumGamePrefs.GameName));
            loadSpawnChunks();
            Debug.Log("World '" + worldName + "' started with " + world.ChunkCache.Count() + " chunks (" + provider.ChunksLoaded + " loaded, " + provider.ChunksGenerated + " generated), seed " + world.Seed);
        }
        startWorld();
        if (ConnectionManager.Instance != null)
            ConnectionManager.Instance.GameStarted(this);
        IsGameStarted = true;
    }

    /// <summary>
    /// A world without a header gets one with a seed from its name; the game's save starts as a
    /// copy of the world's header.
    /// </summary>
    private void createGame(string _worldName)
    {
        bNewGame = true;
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
        entityDecorator.Save(getSavesDir(), GamePrefs.GetString(EnumGamePrefs.GameName));
        using (BinaryWriter bw = new BinaryWriter(File.Create(WorldUtils.GetSaveGameDir() + "/" + GameConstants.EntitySpawnersFile)))
            entitySpawners.Write(bw);
        Debug.Log("World saved to " + WorldUtils.GetSaveGameDir());
    }

    /// <summary>
    /// The folder of the world's saved games: each game's entities.xml lies in its own folder there.
    /// </summary>
    private static string getSavesDir()
    {
        return GameUtils.GetDataPath("Data/Worlds") + "/" + GamePrefs.GetString(EnumGamePrefs.GameWorld) + "/Saves";
    }

    private Queue<Chunk> chunksAdded = new Queue<Chunk>();

    /// <summary>
    /// A chunk that comes into the world (on the thread that loads it) waits for the next frame,
    /// where its saved entities come alive.
    /// </summary>
    public void OnChunkAdded(Chunk _c)
    {
        lock (chunksAdded)
            chunksAdded.Enqueue(_c);
    }

    public void OnChunkRemoved(Chunk _c)
    {
    }

    /// <summary>
    /// The saved entities of each chunk added since the last frame, and still there, come alive
    /// there with their ids and health.
    /// </summary>
    private void spawnSavedEntities()
    {
        Chunk[] added;
        lock (chunksAdded)
        {
            added = chunksAdded.ToArray();
            chunksAdded.Clear();
        }
        foreach (Chunk c in added)
        {
            if (world.ChunkCache.GetChunkSync(WorldChunkCache.makeKey(c.X, c.Z)) != c)
                continue;
            entityDecorator.DecorateChunk(world, c, null, null);
            foreach (EntityCreationData ecd in c.TakeEntityStubs())
            {
                Entity entity = EntityFactory.CreateEntity(ecd);
                world.SpawnEntityInWorld(entity, false);
                if (entity is Entity2 && ecd.health > 0)
                    ((Entity2)entity).Health = ecd.health;
            }
        }
    }

    private void saveAndCleanup()
    {
        if (!IsGameStarted)
            return;
        IsGameStarted = false;
        stopWorld();
        SaveWorld();
        if (chunkProvider != null)
            chunkProvider.Cleanup();
        chunkProvider = null;
        m_ChunkManager.Shutdown();
    }

    /// <summary>
    /// Saves the world and ends the program.
    /// </summary>
    public void Shutdown()
    {
        saveAndCleanup();
        Application.Quit();
    }

    /// <summary>
    /// Quitting from a game keeps the settings and the player's record as quitting from the menu does.
    /// </summary>
    protected void OnApplicationQuit()
    {
        GamePrefs.Instance.Save();
        StartCoroutine(PlayerDataSaver.SavePlayerData(GamePrefs.GetString(EnumGamePrefs.PlayerName)));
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
        if (Network.isClient)
        {
            ConnectionManager.Instance.SendToServer(new SetBlocksPacket(_blocks));
            return;
        }
        if (Network.isServer)
            SetBlocksOnClients(Entity.InvalidEntityId, new SetBlocksPacket(_blocks));
        ChangeBlocks(_blocks);
    }

    public void ChangeBlocks(List<BlockPosType> _blocks)
    {
        foreach (BlockPosType bpt in _blocks)
        {
            world.SetBlock(bpt.pos, bpt.blockValue, bpt.updateLight, true);
            notifyPhysics(bpt);
        }
    }

    public void DropEntityItemServer(int _itemRawData, int _count, Vector3 _pos, Vector3 _rotation, Vector3 _randomPosAdd, float _lifetime, int _entityId, int _slot)
    {
        EntityItem item = new GameObject("Item").AddComponent<EntityItem>();
        // As the item's prefab has them: the tag and layer the crosshair looks for, and a collider.
        item.gameObject.tag = "Item";
        item.gameObject.layer = GameConstants.BitIndexD;
        BoxCollider box = item.gameObject.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 0.25f, 0f);
        box.size = new Vector3(0.5f, 0.5f, 0.5f);
        item.itemStack = new ItemStack(new ItemValue(_itemRawData), _count);
        item.lifetime = _lifetime;
        item.transform.rotation = Quaternion.Euler(_rotation);
        item.SetPosition(_pos + new Vector3(Random.Range(-_randomPosAdd.x, _randomPosAdd.x), Random.Range(-_randomPosAdd.y, _randomPosAdd.y), Random.Range(-_randomPosAdd.z, _randomPosAdd.z)));
        world.SpawnEntityInWorld(item, false);
        // Dropped from a slot: the slot gives up what was dropped.
        Entity2 dropper = world.GetEntity(_entityId) as Entity2;
        if (dropper != null && _slot >= 0)
            dropper.inventory.DecItem(_slot, _count);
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

    private LootManager lootManager;

    /// <summary>
    /// A player opens the loot container of a block (or of an entity, by its id): the first open
    /// fills it from its loot list.
    /// </summary>
    public void LootContainerOpenedServer(int _x, int _y, int _z, int _entityId, int _clientId)
    {
        LootContainer2 container = (_entityId != -1 ? world.GetTileEntity(_entityId) : world.GetTileEntity(new Vector3i(_x, _y, _z))) as LootContainer2;
        if (container != null)
            (lootManager ?? (lootManager = new LootManager(this))).LootContainerOpened(container, Network.isServer);
        if (container != null && _clientId == sessionState.localClientId)
        {
            CraftingWindow wdw = (CraftingWindow)windowManager.GetWindow(CraftingWindow.WindowName);
            wdw.SetLootContainer(Localization.Localize(_entityId != -1 ? world.GetEntity(_entityId).name : Block.Blocks[world.GetBlock(new Vector3i(_x, _y, _z)).type].GetBlockName()), container);
            windowManager.Open(wdw, true);
        }
    }

    /// <summary>
    /// A loot container closes; one whose loot list says so is destroyed with its block.
    /// </summary>
    public void LootContainerClosedServer(int _x, int _y, int _z, int _entityId)
    {
        LootContainer2 container = (_entityId != -1 ? world.GetTileEntity(_entityId) : world.GetTileEntity(new Vector3i(_x, _y, _z))) as LootContainer2;
        if (_entityId == -1 && container != null && LootContainer.lootList[container.lootListIndex].bDestroyOnClose && container.IsEmpty())
            world.SetBlockRPC(container.ToWorldPos(), BlockValue.Air);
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
    /// The sound (its clip, or one of its numbered variants, as the world's AudioManager finds it)
    /// plays from the entity's object; a dedicated server plays nothing.
    /// </summary>
    public void PlaySoundAtEntity(int _entityId, string _audioClip, bool _bLocalOnly)
    {
        Entity entity = world.GetEntity(_entityId);
        if (IsDedicatedServer || entity == null)
            return;
        AudioSource source = entity.GetComponent<AudioSource>() ?? entity.gameObject.AddComponent<AudioSource>();
        source.PlayOneShot(world.audioManager.GetAudioClip(_audioClip));
    }

    /// <summary>
    /// The sky and ground planes' scale: ten blocks each.
    /// </summary>
    private const float cSkySize = 200f;
    public ChunkManager m_ChunkManager;
    private PhysicsCalculator physicsCalculator;
    private WorldEnvironment worldEnvironment;
    private Dictionary<int, Entity> observedEntities = new Dictionary<int, Entity>();
    private Entity spawnObserver;
    private System.Threading.Thread chunkLoadingThread;
    private volatile bool bChunkLoading;

    /// <summary>
    /// The world comes alive: the chunk manager streams chunks around the observers (on a
    /// dedicated server one stands at the spawn), a server loads them on its own thread, the
    /// clock runs a day in DayNightLength minutes, unsupported blocks fall and the sky follows the
    /// clock.
    /// </summary>
    private void startWorld()
    {
        m_ChunkManager.Initialize(world, chunkProvider, world.ChunkMinPos == Vector2i.zero && world.ChunkMaxPos == Vector2i.zero);
        world.worldTicks = new TickAccumulator(24000f / (60f * Mathf.Max(1, GamePrefs.GetInt(EnumGamePrefs.DayNightLength))));
        physicsCalculator = new PhysicsCalculator();
        physicsCalculator.Initialize(this, world);
        WorldGameObject wgo = (WorldGameObject)Object.FindObjectOfType(typeof(WorldGameObject));
        if (wgo != null)
        {
            wgo.CreateSkyAndGroundPlane(cSkySize);
            if (world.ChunkMinPos != Vector2i.zero || world.ChunkMaxPos != Vector2i.zero)
            {
                Vector2i min = world.ChunkMinPos, size = world.ChunkMaxPos - world.ChunkMinPos;
                const int d = WorldAccess.ChunkBlockXDim;
                wgo.SetColliders(min.x * d, min.y * d, (size.x + 1) * d, (size.y + 1) * d, cSkySize * 10f, 0f);
            }
            wgo.CreateLevelBorderBox(world);
            worldEnvironment = new WorldEnvironment(wgo, world, new WorldBiomeProvider(world.Seed));
        }
        m_ChunkManager.StartThreads();
        if (chunkProvider != null)
        {
            bChunkLoading = true;
            chunkLoadingThread = ThreadMaster.Create("thread_ChunkLoading", thread_ChunkLoading);
            chunkLoadingThread.Start();
        }
        if (IsDedicatedServer)
        {
            Vector2i min = world.ChunkMinPos, max = world.ChunkMaxPos;
            spawnObserver = new GameObject("SpawnObserver").AddComponent<Entity>();
            // An id no client has, so that no client is sent the spawn area's chunks.
            spawnObserver.entityId = int.MinValue;
            spawnObserver.SetPosition(new Vector3((min.x + max.x) / 2 * WorldAccess.ChunkBlockXDim, WorldAccess.WaterLevel, (min.y + max.y) / 2 * WorldAccess.ChunkBlockZDim));
            observedEntities.Add(spawnObserver.entityId, spawnObserver);
            m_ChunkManager.AddObservedEntity(spawnObserver, false, GamePrefs.GetInt(EnumGamePrefs.OptionsChunksViewDim));
        }
        startEntities();
    }

    private void stopWorld()
    {
        bChunkLoading = false;
        if (chunkLoadingThread != null)
            chunkLoadingThread.Join();
        m_ChunkManager.StopThreads();
        int lit = System.Array.FindAll(world.ChunkCache.GetChunkArray(), c => !c.NeedsDecoration).Length;
        Debug.Log("Chunk streaming stopped with " + world.ChunkCache.Count() + " chunks loaded, " + lit + " lit, " + m_ChunkManager.GetDisplayedGameObjects().Count + " shown");
        PathFinderThread.Cleanup();
    }

    /// <summary>
    /// Each frame: the chunks around the observers, their meshes shown, then the world's ticks
    /// due by now, each a step of the clock and the block ticks around the players, and the sky.
    /// </summary>
    protected void Update()
    {
        if (!IsGameStarted)
            return;
        if (gameMode != null)
            updateRound();
        if (!IsDedicatedServer)
            updateScoreboard();
        updateObservers();
        if (entityDecorator != null)
            spawnSavedEntities();
        bool bCalculated = m_ChunkManager.UpdateObservedChunks(false);
        if (Network.isServer)
            m_ChunkManager.SendChunksToClients(bCalculated, ConnectionManager.Instance.GetNetServer());
        m_ChunkManager.SignalRegeneration();
        m_ChunkManager.CopyChunkStep();
        world.worldTicks.Advance();
        for (int i = 0; i < world.worldTicks.WholeTicks; i++)
        {
            world.worldTime++;
            world.GetWBT().Tick(m_ChunkManager.GetChunksAroundPlayers(), world.GetLocalPlayer());
            foreach (Chunk c in world.ChunkCache.GetChunkArray())
                foreach (TileEntity te in c.GetTileEntities())
                    te.UpdateTick(world);
        }
        tickEntities();
        if (worldEnvironment != null)
        {
            worldEnvironment.UpdateEnvironment();
            worldEnvironment.UpdateSkyColors();
        }
    }

    /// <summary>
    /// An observer for each player in the world; the local player's chunks are shown.
    /// </summary>
    private void updateObservers()
    {
        foreach (EntityPlayer player in world.Players.list)
        {
            if (!observedEntities.ContainsKey(player.entityId))
            {
                observedEntities.Add(player.entityId, player);
                m_ChunkManager.AddObservedEntity(player, player == world.GetLocalPlayer(), GamePrefs.GetInt(EnumGamePrefs.OptionsChunksViewDim));
            }
        }
        if (observedEntities.Count == world.Players.Count + (spawnObserver != null ? 1 : 0))
            return;
        foreach (int id in new List<int>(observedEntities.Keys))
        {
            if (observedEntities[id] != spawnObserver && !world.Players.dict.ContainsKey(id))
            {
                observedEntities.Remove(id);
                m_ChunkManager.RemoveObservedEntity(id);
            }
        }
    }

    /// <summary>
    /// Loads or generates the chunks the chunk manager asks for, nearest first; one that fails is
    /// logged and skipped.
    /// </summary>
    private void thread_ChunkLoading()
    {
        while (bChunkLoading)
        {
            long key = m_ChunkManager.DequeueChunkToLoad();
            if (key == long.MaxValue)
            {
                System.Threading.Thread.Sleep(10);
                continue;
            }
            int x = WorldChunkCache.extractX(key), z = WorldChunkCache.extractZ(key);
            bool bFinite = world.ChunkMinPos != Vector2i.zero || world.ChunkMaxPos != Vector2i.zero;
            if (bFinite && (x < world.ChunkMinPos.x || x > world.ChunkMaxPos.x || z < world.ChunkMinPos.y || z > world.ChunkMaxPos.y))
                continue;
            try
            {
                chunkProvider.GetChunk(x, z);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Loading chunk " + x + "/" + z + ": " + e);
            }
        }
        ThreadMaster.Remove(System.Threading.Thread.CurrentThread.Name);
    }

    /// <summary>
    /// A chunk shown on this client: a scene object under the game manager.
    /// </summary>
    public ChunkGameObject CreateChunkGameObject()
    {
        GameObject go = new GameObject("Chunk");
        go.transform.parent = transform;
        return go.AddComponent<ChunkGameObject>();
    }

    /// <summary>
    /// The server's physics hears of each block change: a removed block may leave others
    /// unsupported.
    /// </summary>
    private void notifyPhysics(BlockPosType _bpt)
    {
        if (!IsPhysicsEnabled || physicsCalculator == null || world.IsRemote())
            return;
        if (_bpt.blockValue.type == 0)
            physicsCalculator.OnBlockRemoved(_bpt.pos.x, _bpt.pos.y, _bpt.pos.z);
        else
            physicsCalculator.OnBlockChanged(_bpt.pos.x, _bpt.pos.y, _bpt.pos.z, _bpt.blockValue);
    }

    private static Texture2D[] blankTextures()
    {
        Texture2D[] arr = new Texture2D[AtlasRegistry.TerrainIndex + 1];
        for (int i = 0; i < arr.Length; i++)
            arr[i] = new Texture2D(1, 1);
        return arr;
    }

    public BanFile banFile;

    /// <summary>
    /// A message to the players: a client sends it to the server, which shows it and sends it on.
    /// </summary>
    public void SendChatMessage(string _message, int _senderEntityId, string _senderName)
    {
        if (Network.isClient)
            ConnectionManager.Instance.SendToServer(new ChatMessagePacket(EnumGameMessages.PlaintextLocal, _message, _senderEntityId, _senderName));
        else
            ChatMessage(EnumGameMessages.PlaintextLocal, _message, _senderEntityId, _senderName);
    }

    public void ChatMessage(EnumGameMessages _type, string _message, int _senderEntityId, string _senderName)
    {
        Debug.Log("Chat (" + _type + ") '" + _senderName + "':" + _message);
        if (Network.isServer)
            ConnectionManager.Instance.SendToConnectedClients(Entity.InvalidEntityId, 1, new ChatMessagePacket(_type, _message, _senderEntityId, _senderName));
    }

    public void PlayerDenied(string _reason)
    {
        Debug.Log("Disconnected by the server:" + _reason);
        ConnectionManager.Instance.Disconnect();
    }

    public void RequestToEnterGame(int _clientId, string _playerName)
    {
        ConnectionManager.Instance.RequestToEnterGame(_clientId, _playerName);
    }

    public void PlayerId(int _entityId)
    {
        ConnectionManager.Instance.PlayerEntered(_entityId);
    }

    /// <summary>The entity activated its held item; a server tells the other clients.</summary>
    public void SimpleRPC(int _entityId, SimpleRPCType _type, bool _bFromNetwork, bool _bEditor)
    {
        Entity2 entity = world.GetEntity(_entityId) as Entity2;
        if (entity != null && _type == SimpleRPCType.OnActivateItem)
            entity.RightArmAnimationUse = true;
        if (Network.isServer)
            ConnectionManager.Instance.SendToClientsExcept(_entityId, new SimpleRpcPacket(_entityId, _type));
    }

    public void PlaySoundAtEntity(int _entityId, string _audioClip, EnumSoundPlayMode _playMode, bool _bEditor, int _excludePlayer)
    {
        if (world.localPlayerId != _excludePlayer)
            PlaySoundAtEntity(_entityId, _audioClip, true);
        if (Network.isServer)
            ConnectionManager.Instance.SendToClientsExcept(_excludePlayer, new PlaySoundPacket(_entityId, _audioClip, _playMode, _excludePlayer));
    }

    public void SetBlocksOnClients(int _excludeEntityId, SetBlocksPacket _packet)
    {
        ConnectionManager.Instance.SendToClientsExcept(_excludeEntityId, _packet);
    }

    public void LootContainerSlotChangedServer(LootContainer2 _container, int _slot, ItemStack _stack, bool _bWasEmpty)
    {
        _container.UpdateSlot(_slot, _stack);
        if (Network.isServer)
            ConnectionManager.Instance.SendToConnectedClients(Entity.InvalidEntityId, 1, new UpdateLootSlotPacket(_slot, _container));
    }

    public void RemoveChunk(long _chunkKey)
    {
        if (m_ChunkManager != null)
            m_ChunkManager.UnloadChunk(_chunkKey);
        else
            world.ChunkCache.RemoveChunk(_chunkKey);
    }

    public GameSessionState sessionState = new GameSessionState();
    public EntitySpawnerList entitySpawners = new EntitySpawnerList();
    private TickAccumulator entityTicks;
    private bool bNewGame;

    /// <summary>
    /// Entities come alive: paths are found on their own thread, a server starts its game mode's
    /// first round and keeps one spawner of each kind, and a client gets its player.
    /// </summary>
    private void startEntities()
    {
        entityTicks = new TickAccumulator(GameConstants.TicksPerSecond);
        PathFinderThread.Instance.StartWorkerThread();
        if (!world.IsRemote())
        {
            string mode = GameMode.GetTypeName(GamePrefs.GetString(EnumGamePrefs.GameMode));
            foreach (GameMode gm in GameMode.AvailGameModes)
            {
                if (gm.GetType().Name == mode)
                {
                    gameMode = gm;
                    gm.Init();
                    gm.StartRound(0);
                    nextRoundSecond = Time.time + 1f;
                }
            }
            string spawnersPath = WorldUtils.GetSaveGameDir() + "/" + GameConstants.EntitySpawnersFile;
            if (File.Exists(spawnersPath))
            {
                using (BinaryReader br = new BinaryReader(File.OpenRead(spawnersPath)))
                    entitySpawners.Read(br);
            }
            foreach (string name in EntitySpawnerClass.list.Keys)
            {
                if (!entitySpawners.Exists(s => s.entitySpawnerClassName == name))
                    entitySpawners.Add(new EntitySpawner(name));
            }
        }
        if (!IsDedicatedServer)
            CreateLocalPlayer();
    }

    /// <summary>
    /// The player of this machine (the entity class of EntityPlayerLocal), its controller and
    /// camera, joined to the world and respawned as the game began (new, loaded or joined).
    /// </summary>
    public EntityPlayerLocal CreateLocalPlayer()
    {
        int classId = -1;
        foreach (EntityClass ec in EntityClass.list.Values)
        {
            if (ec.classname == typeof(EntityPlayerLocal))
                classId = ec.id;
        }
        EntityPlayerLocal player = (EntityPlayerLocal)EntityFactory.CreateEntity(new EntityCreationData { entityClass = classId, pos = GameConstants.cSpawnErrorPos });
        player.gameObject.AddComponent("PlayerMoveController");
        windowManager.enableMouseCallback = player;
        world.localPlayer = player;
        world.localPlayerId = player.entityId;
        sessionState.localPlayer = player;
        AudioManager.currentLocalAudioSource = player.GetComponent<AudioSource>() ?? player.gameObject.AddComponent<AudioSource>();
        world.SpawnEntityInWorld(player, false);
        player.Respawn(world.IsRemote() ? RespawnType.EnterMultiplayer : (bNewGame ? RespawnType.NewGame : RespawnType.LoadedGame));
        return player;
    }

    /// <summary>
    /// The entity ticks due by now (TicksPerSecond a second): the paths found since reach their
    /// entities, each entity runs a tick, and once a second a server's spawners fill up when enemy
    /// spawning is on.
    /// </summary>
    private void tickEntities()
    {
        entityTicks.Advance();
        for (int i = 0; i < entityTicks.WholeTicks; i++)
        {
            PathFinderThread.Instance.Update();
            world.TickEntities();
            if (++entityTickCount % GameConstants.TicksPerSecond == 0 && GamePrefs.GetBool(EnumGamePrefs.EnemySpawning))
            {
                foreach (EntitySpawner spawner in entitySpawners)
                    spawner.Spawn(world);
            }
            if (Network.isServer)
                ConnectionManager.Instance.SendEntityMoves(world);
            else if (ConnectionManager.Instance != null)
                ConnectionManager.Instance.SendPlayerMove(world);
        }
    }

    private int entityTickCount;

    private GameMode gameMode;
    private int roundIdx;
    private float nextRoundSecond;
    private int lastGameState;

    /// <summary>
    /// Once a second on the server: a round with a time limit counts it down and ends at 0; after
    /// a round the pause counts down, then the next round starts (after the last, the first
    /// again). The clients are sent the state and the time.
    /// </summary>
    private void updateRound()
    {
        if (Time.time < nextRoundSecond)
        {
            return;
        }
        nextRoundSecond = Time.time + 1f;
        int time = GameStats.GetInt(EnumGameStats.TimeLimitThisRound);
        if (GameStats.GetInt(EnumGameStats.GameState) == (int)EnumGameState.Running && time > 0)
        {
            GameStats.Set(EnumGameStats.TimeLimitThisRound, time - 1);
            if (time - 1 == 0)
            {
                EndRound();
            }
        }
        else if (GameStats.GetInt(EnumGameStats.GameState) == (int)EnumGameState.Over)
        {
            if (time > 0)
            {
                GameStats.Set(EnumGameStats.TimeLimitThisRound, time - 1);
            }
            else
            {
                roundIdx = (roundIdx + 1) % gameMode.GetRoundCount();
                gameMode.StartRound(roundIdx);
                Debug.Log("Round " + (roundIdx + 1) + " started");
            }
        }
        sendGameStats();
    }

    /// <summary>
    /// The game mode ends the round (the state becomes Over) and the pause before the next round
    /// begins.
    /// </summary>
    public void EndRound()
    {
        gameMode.EndRound(roundIdx);
        GameStats.Set(EnumGameStats.TimeLimitThisRound, GameConstants.cNextRoundDelay);
        nextRoundSecond = Time.time + 1f;
        Debug.Log("Round " + (roundIdx + 1) + " over");
        sendGameStats();
    }

    private void sendGameStats()
    {
        if (Network.isServer)
        {
            ConnectionManager.Instance.SendToConnectedClients(Entity.InvalidEntityId, 1, new GameStatsPacket(GameStats.GetInt(EnumGameStats.GameState), GameStats.GetInt(EnumGameStats.TimeLimitThisRound), GameStats.GetBool(EnumGameStats.IsCheatMode)));
        }
    }

    /// <summary>
    /// The scoreboard opens on the player's screen when the round is over and closes when the
    /// next one starts.
    /// </summary>
    private void updateScoreboard()
    {
        int state = GameStats.GetInt(EnumGameStats.GameState);
        if (state == lastGameState || windowManager == null)
        {
            return;
        }
        lastGameState = state;
        if (state == (int)EnumGameState.Over)
        {
            windowManager.Open(EnumNGUIWindow.ScoreBoard.ToString(), false);
        }
        else if (state == (int)EnumGameState.Running)
        {
            windowManager.Close(EnumNGUIWindow.ScoreBoard.ToString());
        }
    }

    public GUIWindowManager windowManager;
    public Texture2D MapTexture;

    public GameSessionState playerSpawnManager
    {
        get
        {
            return sessionState;
        }
    }

    public GameSessionState localPlayerData
    {
        get
        {
            return sessionState;
        }
    }

    public EntityPlayerLocal myPlayer
    {
        get
        {
            return sessionState.localPlayer;
        }
    }

    /// <summary>
    /// The in-game windows that the player's keys and clicks open, and the map's (blank) texture.
    /// </summary>
    private void registerWindows()
    {
        windowManager = GetComponent<GUIWindowManager>() ?? (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));
        if (windowManager == null)
            return;
        GUIWindow[] windows = { new CraftingWindow(this), new CraftingWindow2(this), new CreativeMenuWindow(this), new TileEntityEditWindow(this), new DecalWindow(this),
            new ScoreboardWindow(this), new SpawnWindow(), new InventoryWindow(), new NGuiWindowPanel(EnumNGUIWindow.Map), new NGuiWindowPanel(EnumNGUIWindow.ScoreBoard),
            new OptionsWindow(), new ConsoleWindow(this), new DebugWindow(this) };
        foreach (GUIWindow w in windows)
            windowManager.Add(w.id, w);
        MapTexture = new Texture2D(512, 512);
    }

    public void DropEntityItemServer(int _itemRawData, int _count, Vector3 _pos, Vector3 _rotation, Vector3 _randomPosAdd, float _lifetime, EntityPlayer _player, int _slot)
    {
        DropEntityItemServer(_itemRawData, _count, _pos, _rotation, _randomPosAdd, _lifetime, _player.entityId, _slot);
    }

    public void PlaySoundAtEntity(Entity _entity, string _audioClip, bool _bLocalOnly)
    {
        PlaySoundAtEntity(_entity.entityId, _audioClip, _bLocalOnly);
    }

    public Texture2D CrosshairTexture = new Texture2D(16, 16);
    public Texture2D CrosshairAiming = new Texture2D(16, 16);
    private IBlockTool activeBlockTool;
    private DynamicPrefabDecorator dynamicPrefabDecorator;

    /// <summary>
    /// The editor's block tool in use (none when no tool is picked).
    /// </summary>
    public IBlockTool GetActiveBlockTool()
    {
        return activeBlockTool;
    }

    /// <summary>
    /// The prefabs of an edited world (none in a game).
    /// </summary>
    public DynamicPrefabDecorator GetDynamicPrefabDecorator()
    {
        return dynamicPrefabDecorator;
    }

    /// <summary>
    /// The player picks up the item: its stack goes into the bag (_bToBag) or the toolbelt, and
    /// the item leaves the world; gone or full, nothing happens.
    /// </summary>
    public void CollectEntityServer(int _entityId, Vector3 _pos, int _playerId, bool _bToBag)
    {
        EntityItem item = world.GetEntity(_entityId) as EntityItem;
        Entity2 player = world.GetEntity(_playerId) as Entity2;
        if (item == null || player == null)
            return;
        if (_bToBag ? player.bag.AddItem(item.itemStack) : player.inventory.AddItem(item.itemStack))
            world.RemoveEntity(_entityId);
    }
}
