using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Joins a game: connects to a server, and once the server is up or the client is connected,
/// loads the game scene, whose progress the menu shows from LevelLoadOperation. In the game it
/// holds the links: a server listens on its port, takes clients in and keeps a ClientInfo for
/// each; a client keeps its link to the server. Each frame it sends the queued packages and has
/// the received ones processed by the game (GameManager).
/// </summary>
public class ConnectionManager : SingletonMonoBehaviour<ConnectionManager>
{
    public static AsyncOperation LevelLoadOperation;

    private const float cStatsInterval = 1f;
    private const float cPingInterval = 5f;

    private GameManager gameManager;
    private NetServer netServer;
    private NetTelnetServer telnetServer;
    private SteamMasterServer masterServer;
    private Dictionary<int, ClientInfo> clients = new Dictionary<int, ClientInfo>();
    private NetConnection connectionToServer;
    private string serverIp;
    private int serverPort;
    private int clientId;
    private List<SingleTask> singleTasks = new List<SingleTask>();
    private float nextStatsTime;
    private float nextPingTime;
    private int chunkCount;
    private bool bEnteredGame;
    // Where a joined player enters the world, on the server and (as its last sent position) on the client.
    private static readonly Vector3 cEntryPos = new Vector3(0f, WorldAccess.ChunkBlockYDim / 2, 0f);

    public void Connect(string _ip, int _port, string _password)
    {
        Debug.Log("Connecting to server " + _ip + ":" + _port);
        serverIp = _ip;
        serverPort = _port;
        NetworkConnectionError error = Network.Connect(_ip, _port, _password ?? string.Empty);
        if (error != NetworkConnectionError.NoError)
            Debug.Log("Error connecting to server: " + error);
    }

    public void Connect(GameServerInfo _gameServerInfo, string _password)
    {
        this.Connect(_gameServerInfo.IP, _gameServerInfo.Port, _password);
    }

    protected void OnServerInitialized()
    {
        Debug.Log("Server initialized, loading " + GameConstants.cGameSceneName);
        LevelLoadOperation = Application.LoadLevelAsync(GameConstants.cGameSceneName);
    }

    /// <summary>
    /// The game's own link to the server comes first; without it (no TCP connection) the packages
    /// go through the engine's RPC link.
    /// </summary>
    protected void OnConnectedToServer()
    {
        clientId = new System.Random().Next(1, int.MaxValue);
        connectionToServer = new ClientConnection(serverIp, serverPort, clientId, 1);
        if (!connectionToServer.StartThreads())
        {
            Debug.Log("No TCP link to " + serverIp + ":" + serverPort + ", using the RPC link");
            connectionToServer = new ServerRpcConnection(GetNetworkView(), clientId, 1, AddSingleTask);
            connectionToServer.StartThreads();
        }
        Debug.Log("Connected to server, loading " + GameConstants.cGameSceneName);
        LevelLoadOperation = Application.LoadLevelAsync(GameConstants.cGameSceneName);
    }

    /// <summary>
    /// The engine could not connect (nothing listens, refused, wrong password): no game loads and
    /// the menu's message box shows the error.
    /// </summary>
    protected void OnFailedToConnect(NetworkConnectionError _error)
    {
        Debug.Log("Error connecting to server " + serverIp + ":" + serverPort + ": " + _error);
        GUIWindowManager windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));
        MainMenuWindow window = windowManager != null ? windowManager.GetWindow(MainMenuWindow.ID) as MainMenuWindow : null;
        if (window == null)
            return;
        window.str = "Error connecting to server: ";
        window.info = string.Empty + _error;
        windowManager.Open(window, true);
    }

    /// <summary>
    /// Called by the game once its world exists: a server starts listening (a dedicated one with
    /// its console) and enters the server list, a client asks to enter the game.
    /// </summary>
    public void GameStarted(GameManager _gm)
    {
        gameManager = _gm;
        if (Network.isServer)
        {
            gameManager.banFile = new BanFile();
            netServer = new NetServer(GamePrefs.GetInt(EnumGamePrefs.ServerPort), gameManager);
            Debug.Log("Game server listening on port " + GamePrefs.GetInt(EnumGamePrefs.ServerPort));
            if (GameManager.IsDedicatedServer)
            {
                GameConsole console = gameManager.gameObject.AddComponent<GameConsole>();
                console.Init(gameManager);
                telnetServer = new NetTelnetServer(GamePrefs.GetInt(EnumGamePrefs.ControlPanelPort));
                telnetServer.SetConsole(console);
                console.telnetServer = telnetServer;
            }
            masterServer = new SteamMasterServer();
            masterServer.Connect(this);
        }
        else if (connectionToServer != null)
        {
            SendToServer(new RequestToEnterGamePacket(clientId, GamePrefs.GetString(EnumGamePrefs.PlayerName)));
        }
    }

    public NetServer GetNetServer()
    {
        return netServer;
    }

    /// <summary>
    /// A client's link to this server arrived with its id: a new client gets its ClientInfo while
    /// there is room.
    /// </summary>
    public bool SetNetConnection(int _clientId, int _channel, NetConnection _connection)
    {
        lock (clients)
        {
            if (clients.ContainsKey(_clientId) || clients.Count >= GamePrefs.GetInt(EnumGamePrefs.ServerMaxPlayerCount))
                return false;
            ClientInfo ci = new ClientInfo();
            ci.clientId = _clientId;
            ci.networkView = GetNetworkView();
            ServerConnection sc = _connection as ServerConnection;
            ci.networkPlayer = sc != null ? new NetworkPlayer(sc.remoteEndPoint.Address.ToString(), sc.remoteEndPoint.Port) : ci.networkView.owner;
            ci.netConnection = _connection;
            clients[_clientId] = ci;
        }
        Debug.Log("Client " + _clientId + " connected on channel " + _channel);
        return true;
    }

    /// <summary>The connected clients, as a copy that may change while it is walked.</summary>
    public List<ClientInfo> GetClients()
    {
        lock (clients)
            return new List<ClientInfo>(clients.Values);
    }

    /// <summary>The entity id of the client's player, or Entity.InvalidEntityId.</summary>
    public int GetEntityIdOfClient(int _clientId)
    {
        ClientInfo ci;
        lock (clients)
            return clients.TryGetValue(_clientId, out ci) ? ci.entityId : Entity.InvalidEntityId;
    }

    /// <summary>
    /// Disconnects the client: what was queued for it goes out first, then its link closes and its
    /// player leaves the world. The flag tells that the client has gone already.
    /// </summary>
    public void DisconnectClient(int _clientId, bool _bClientGone)
    {
        ClientInfo ci;
        lock (clients)
        {
            if (!clients.TryGetValue(_clientId, out ci))
                return;
            clients.Remove(_clientId);
        }
        if (!_bClientGone)
        {
            ci.netConnection.WakeWriterIfQueued();
            for (int i = 0; i < 100 && ci.netConnection.GetEstimatedSendSize() > 0; i++)
                System.Threading.Thread.Sleep(10);
            System.Threading.Thread.Sleep(50);
        }
        ci.netConnection.Stop();
        Debug.Log("Client " + _clientId + " (" + ci.playerName + ") disconnected");
        if (ci.entityId != Entity.InvalidEntityId && gameManager != null && gameManager.World != null)
        {
            gameManager.World.RemoveEntity(ci.entityId);
            if (masterServer != null)
                masterServer.DecrementPlayerCount();
        }
    }

    public void SendToConnectedClients(int _entityId, int _channel, NetPackage _package)
    {
        foreach (ClientInfo ci in GetClients())
        {
            if (_entityId == Entity.InvalidEntityId || ci.entityId == _entityId)
                ci.netConnection.EnqueuePackage(_package);
        }
    }

    public void SendToConnectedClients(int _entityId, NetPackageDestination _destination, List<NetPackage> _packages)
    {
        foreach (ClientInfo ci in GetClients())
        {
            if (ci.entityId == _entityId)
                ci.netConnection.EnqueuePackage(_packages);
        }
    }

    /// <summary>Sends to every client whose player is not the given entity.</summary>
    public void SendToClientsExcept(int _excludeEntityId, NetPackage _package)
    {
        foreach (ClientInfo ci in GetClients())
        {
            if (ci.entityId != _excludeEntityId || ci.entityId == Entity.InvalidEntityId)
                ci.netConnection.EnqueuePackage(_package);
        }
    }

    /// <summary>
    /// Clients make entities from their class: items (no class) are not sent.
    /// </summary>
    private static bool isSentToClients(Entity _entity)
    {
        return EntityClass.list.ContainsKey(_entity.entityClass);
    }

    /// <summary>An entity's spawn, move or removal, to the clients in the game but the entity's own.</summary>
    public void SendEntityPackage(Entity _entity, NetPackage _package)
    {
        if (!isSentToClients(_entity))
            return;
        foreach (ClientInfo ci in GetClients())
        {
            if (ci.entityId != Entity.InvalidEntityId && ci.entityId != _entity.entityId)
                ci.netConnection.EnqueuePackage(_package);
        }
    }

    /// <summary>
    /// Each tick, the entities that moved or turned, the host's own player too (a joined player's
    /// moves come from its client and are passed on as they come).
    /// </summary>
    public void SendEntityMoves(World _world)
    {
        lock (clients)
            if (clients.Count == 0)
                return;
        List<Entity> list;
        lock (_world.Entities)
            list = new List<Entity>(_world.Entities.Values);
        foreach (Entity e in list)
        {
            NetPackage move = e is EntityPlayer && !(e is EntityPlayerLocal) && e.isEntityRemote ? null : moveOf(e);
            if (move != null)
                SendEntityPackage(e, move);
        }
    }

    /// <summary>Each tick on a client, its own player's move to the server.</summary>
    public void SendPlayerMove(World _world)
    {
        NetPackage move = bEnteredGame && _world.localPlayer != null ? moveOf(_world.localPlayer) : null;
        if (move != null)
            SendToServer(move);
    }

    /// <summary>
    /// The entity's move since it was last sent, or null: a step within a byte (in 1/32 blocks)
    /// goes with the rotation, a longer one as the position, a turn alone as the rotation.
    /// </summary>
    private static NetPackage moveOf(Entity e)
    {
        Vector3i pos = new Vector3i(e.position * 32f), d = pos - e.serverPos;
        int yaw = (int)(e.rotationYaw * 256f / 360f), pitch = (int)(e.rotationPitch * 256f / 360f);
        if (d == Vector3i.zero && yaw == e.serverYaw && pitch == e.serverPitch)
            return null;
        NetPackage move;
        if (System.Math.Abs(d.x) > 127 || System.Math.Abs(d.y) > 127 || System.Math.Abs(d.z) > 127)
            move = new EntityPositionPacket(e);
        else if (d == Vector3i.zero)
            move = new EntityRotationPackage(e.entityId, yaw, pitch);
        else
            move = new EntityRelPosAndRotationPackage(e.entityId, d, yaw, pitch, e.onGround);
        e.serverPos = pos;
        e.serverYaw = yaw;
        e.serverPitch = pitch;
        return move;
    }

    public void SendToServer(NetPackage _package)
    {
        if (connectionToServer != null)
            connectionToServer.EnqueuePackage(_package);
    }

    /// <summary>
    /// A client asks to enter: a banned player is refused; otherwise its player enters the world
    /// at the spawn (the game sends the chunks around it) and the client learns its entity id.
    /// </summary>
    public void RequestToEnterGame(int _clientId, string _playerName)
    {
        ClientInfo ci;
        lock (clients)
        {
            if (!clients.TryGetValue(_clientId, out ci) || ci.entityId != Entity.InvalidEntityId)
                return;
        }
        ci.playerName = _playerName;
        System.DateTime until;
        if (gameManager.banFile != null && gameManager.banFile.IsBanned(SingletonMonoBehaviour<Authenticator>.Instance.GetSaveFileName(_playerName), ci.networkPlayer.ipAddress, out until))
        {
            Debug.Log("Player " + _playerName + " is banned until " + until);
            ci.netConnection.EnqueuePackage(new KickPackage("Banned until " + until));
            DisconnectClient(_clientId, false);
            return;
        }
        EntityPlayer player = (EntityPlayer)EntityFactory.CreateEntity(new EntityCreationData { entityClass = EntityClass.FromString("player"), pos = cEntryPos });
        player.EntityName = _playerName;
        player.isEntityRemote = true;
        gameManager.World.SpawnEntityInWorld(player, true);
        ci.entityId = player.entityId;
        ci.netConnection.EnqueuePackage(new PlayerIdPacket(player.entityId));
        ci.netConnection.EnqueuePackage(new NetPackageWorldInfo(gameManager.World.worldTime, GamePrefs.GetInt(EnumGamePrefs.DayNightLength)));
        ci.netConnection.EnqueuePackage(new GameStatsPacket(GameStats.GetInt(EnumGameStats.GameState), GameStats.GetInt(EnumGameStats.TimeLimitThisRound), GameStats.GetBool(EnumGameStats.IsCheatMode)));
        lock (gameManager.World.Entities)
            foreach (Entity e in gameManager.World.Entities.Values)
                if (isSentToClients(e) && e != player)
                    ci.netConnection.EnqueuePackage(new EntitySpawnPackage(new EntityCreationData(e) { pos = e.serverPos.ToVector3() / 32f }));
        if (masterServer != null)
            masterServer.IncrementPlayerCount();
        Debug.Log("Player " + _playerName + " (client " + _clientId + ") entered the game as entity " + player.entityId);
    }

    /// <summary>The server gave this client's player its entity id: the local player takes it and its game runs.</summary>
    public void PlayerEntered(int _entityId)
    {
        World world = gameManager.World;
        EntityPlayer player = world.GetLocalPlayer();
        if (player == null)
            player = new GameObject("Player").AddComponent<EntityPlayer>();
        lock (world.Entities)
            world.Entities.Remove(player.entityId);
        world.Players.Remove(player.entityId);
        player.entityId = _entityId;
        player.EntityName = GamePrefs.GetString(EnumGamePrefs.PlayerName);
        world.SpawnEntityInWorld(player, true);
        player.serverPos = new Vector3i(cEntryPos * 32f);
        world.localPlayer = player;
        world.localPlayerId = _entityId;
        bEnteredGame = true;
        GameStats.Set(EnumGameStats.GameState, 1);
        Debug.Log("Entered the game as entity " + _entityId);
    }

    /// <summary>Leaves the game: the link closes and the menu comes back.</summary>
    public void Disconnect()
    {
        stopAll();
        Network.Disconnect();
        Application.LoadLevel("SceneIntro");
    }

    public void AddSingleTask(SingleTask _task)
    {
        lock (singleTasks)
            singleTasks.Add(_task);
    }

    public NetworkView GetNetworkView()
    {
        return GetComponent<NetworkView>() ?? gameObject.AddComponent<NetworkView>();
    }

    [RPC]
    protected void RPC_RawData_Ch1(int _clientId, byte[] _data, NetworkMessageInfo _info)
    {
        rawDataReceived(_clientId, 1, _data, _info);
    }

    [RPC]
    protected void RPC_RawData_Ch2(int _clientId, byte[] _data, NetworkMessageInfo _info)
    {
        rawDataReceived(_clientId, 2, _data, _info);
    }

    /// <summary>
    /// Data of the RPC link: on a server from a client (a new one gets its link), on a client
    /// from the server.
    /// </summary>
    private void rawDataReceived(int _clientId, int _channel, byte[] _data, NetworkMessageInfo _info)
    {
        if (!Network.isServer)
        {
            if (connectionToServer != null)
                connectionToServer.AppendIncomingData(_data);
            return;
        }
        ClientInfo ci;
        lock (clients)
            clients.TryGetValue(_clientId, out ci);
        if (ci == null)
        {
            NetConnection c = new ClientRpcConnection(GetNetworkView(), _clientId, _channel, _info.sender, AddSingleTask);
            if (!SetNetConnection(_clientId, _channel, c))
            {
                c.Stop();
                return;
            }
            clients[_clientId].networkPlayer = _info.sender;
            ci = clients[_clientId];
        }
        ci.netConnection.AppendIncomingData(_data);
    }

    protected void Update()
    {
        SingleTask[] tasks;
        lock (singleTasks)
        {
            tasks = singleTasks.ToArray();
            singleTasks.Clear();
        }
        foreach (SingleTask t in tasks)
            t();
        if (netServer != null)
            updateServer();
        else if (connectionToServer != null)
            updateClient();
    }

    private void updateServer()
    {
        lock (netServer.clientConnections)
            netServer.RemoveDisconnectedClients(netServer.clientConnections);
        World world = gameManager != null ? gameManager.World : null;
        if (Time.time >= nextPingTime && world != null)
        {
            nextPingTime = Time.time + cPingInterval;
            List<ClientInfo> all = GetClients();
            if (all.Count > 0)
                SendToConnectedClients(Entity.InvalidEntityId, 1, new ClientPingMessage(world, all, this));
        }
        foreach (ClientInfo ci in GetClients())
        {
            if (ci.netConnection.StopRequested)
            {
                DisconnectClient(ci.clientId, true);
                continue;
            }
            foreach (NetPackage p in ci.netConnection.TakeReceivedPackages())
            {
                p.Process(world, gameManager);
                if (world != null && (p is EntityRelPosAndRotationPackage || p is EntityPositionPacket || p is EntityRotationPackage || p is PlayerStatsPackage) && world.GetEntity(ci.entityId) != null)
                    SendEntityPackage(world.GetEntity(ci.entityId), p);
            }
            Entity2 player = world != null ? world.GetEntity(ci.entityId) as Entity2 : null;
            if (player != null && player.bPlayerStatsChanged && !ci.bStatsSeen)
            {
                ci.bStatsSeen = true;
                Debug.Log("Player stats of " + player.EntityName + ": health " + player.Health + ", score " + player.Score + ", team " + player.TeamNumber);
            }
            if (player != null)
            {
                Vector3i pos = World.WorldToBlockPos(player.position), chunk = new Vector3i(World.toChunkXZ(pos.x), 0, World.toChunkXZ(pos.z));
                if (!ci.bChunkLogged || chunk != ci.chunkLogged)
                {
                    ci.bChunkLogged = true;
                    ci.chunkLogged = chunk;
                    Debug.Log("Player " + player.EntityName + " at " + player.position + " in chunk " + chunk.x + "," + chunk.z + ", " + world.ChunkCache.Count() + " chunks loaded");
                }
            }
            ci.netConnection.WakeWriterIfQueued();
        }
    }

    private void updateClient()
    {
        if (connectionToServer.StopRequested)
        {
            Debug.Log("Connection to server closed");
            Disconnect();
            return;
        }
        if (gameManager == null)
            return;
        World world = gameManager.World;
        foreach (NetPackage p in connectionToServer.TakeReceivedPackages())
        {
            p.Process(world, gameManager);
            if (connectionToServer == null)
                return;
        }
        if (bEnteredGame && world.localPlayer != null && Time.time >= nextStatsTime)
        {
            nextStatsTime = Time.time + cStatsInterval;
            if (world.ChunkCache.Count() != chunkCount)
                Debug.Log("Chunks received: " + (chunkCount = world.ChunkCache.Count()));
            SendToServer(new PlayerStatsPackage(world.localPlayer));
        }
        connectionToServer.WakeWriterIfQueued();
    }

    private void stopAll()
    {
        if (connectionToServer != null)
            connectionToServer.Stop();
        connectionToServer = null;
        bEnteredGame = false;
        foreach (ClientInfo ci in GetClients())
            ci.netConnection.Stop();
        lock (clients)
            clients.Clear();
        if (telnetServer != null)
            telnetServer.Disconnect();
        telnetServer = null;
        if (masterServer != null)
            masterServer.Disconnect();
        masterServer = null;
        if (netServer != null)
            netServer.Disconnect();
        netServer = null;
        if (gameManager != null && gameManager.banFile != null)
            gameManager.banFile.Close();
    }

    protected void OnApplicationQuit()
    {
        stopAll();
    }

    protected void OnDestroy()
    {
        stopAll();
    }
}
