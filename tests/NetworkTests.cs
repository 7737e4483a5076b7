/*
 * Runs game servers and clients over loopback and checks what crosses between them: packages over
 * TCP and RPC links, the telnet console's commands, the ban file, the server browser lists and a
 * console conversion command. In-process tests start a server through StartServer, drive frames
 * through FramesUntil, talk to it through links made by Join, and tear down with StopServer in
 * finally. The two-process test runs separate hosts and reads their output instead. Packages are
 * compared as the bytes their Write produces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The game's link, its packets, the server console and the server browser, as ConnectionManager
// and GameConsole join them; servers and clients on 127.0.0.1 and free ports, waits bounded.
[Collection("Start")]
public partial class NetworkTests
{
    /// <summary>
    /// Binds port 0 on loopback so the system assigns a free port, reads its number and releases
    /// it, so the port is only known to be free at that moment.
    /// </summary>
    internal static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // Runs frames until the condition holds, for at most ten seconds.
    static bool FramesUntil(Func<bool> _cond)
    {
        // Each round runs one 0.05 s frame and sleeps 5 ms. The condition is checked once more
        // after the loop, so the result reflects the last frame and is false after ten seconds.
        Stopwatch sw = Stopwatch.StartNew();
        while (!_cond() && sw.Elapsed.TotalSeconds < 10)
        {
            Player.Frame(0.05f);
            Thread.Sleep(5);
        }
        return _cond();
    }

    // Frames until the client link holds a package of the type (collected into _got).
    internal static T Receive<T>(NetConnection _c, List<NetPackage> _got) where T : NetPackage
    {
        // Each frame drains the link's received queue into _got, so packages of other types stay
        // there for later calls.
        FramesUntil(() => { _got.AddRange(_c.TakeReceivedPackages()); return _got.OfType<T>().Any(); });
        T p = _got.OfType<T>().FirstOrDefault();
        // Only the first match is taken out; if none arrived in time, the default null is returned
        // for the caller to assert on.
        _got.Remove(p);
        return p;
    }

    internal static NetConnection Join(int _port, int _clientId, string _name)
    {
        // A TCP link to the local server under the given client id; its threads must start before
        // anything is queued.
        NetConnection c = new ClientConnection("127.0.0.1", _port, _clientId, 1);
        Assert.True(c.StartThreads());
        c.EnqueuePackage(new RequestToEnterGamePacket(_clientId, _name));
        // Enqueuing alone does not send, so the writer is woken to send the enter request now.
        c.WakeWriterIfQueued();
        return c;
    }

    // As the splash scene holds them: kept through the scenes (Awake runs once they are marked).
    static ConnectionManager NewConnectionManager()
    {
        GameObject go = new GameObject("ConnectionManager");
        go.SetActive(false);
        ConnectionManager cm = go.AddComponent<ConnectionManager>();
        cm.IsPersistant = true;
        // The Authenticator lives on the same object and is kept through scenes the same way.
        go.AddComponent<Authenticator>().IsPersistant = true;
        go.SetActive(true);
        return cm;
    }

    // A dedicated (or listen) server of this process: the game scene, its world, the link and the console.
    internal static GameManager StartServer(out int _port, out int _telnetPort, bool _dedicated = true)
    {
        Player.Reset();
        Scenes.RegisterAll();
        // The game and telnet ports are picked free and written to prefs before the server is
        // started on them.
        _port = FreePort();
        _telnetPort = FreePort();
        GamePrefs.Set(EnumGamePrefs.ServerPort, _port);
        GamePrefs.Set(EnumGamePrefs.ControlPanelPort, _telnetPort);
        GamePrefs.Set(EnumGamePrefs.ServerIP, "127.0.0.1");
        GamePrefs.Set(EnumGamePrefs.ServerMaxPlayerCount, 4);
        GamePrefs.Set(EnumGamePrefs.GameWorld, "Default");
        GamePrefs.Set(EnumGamePrefs.GameName, "NetTest");
        GamePrefs.Set(EnumGamePrefs.DedicatedServer, _dedicated);
        // Each run gets its own ban file name, so bans made in one test are not read back by
        // another; StopServer deletes it.
        GamePrefs.Set(EnumGamePrefs.BanFileName, "ban-" + Guid.NewGuid().ToString("N") + ".txt");
        NewConnectionManager();
        // A listen host came through the menu, so it has the splash scene's key bindings.
        if (!_dedicated)
        {
            GameObject inputs = new GameObject("CustomInputs");
            inputs.SetActive(false);
            inputs.AddComponent<CustomInputs>().IsPersistant = true;
            inputs.SetActive(true);
        }
        // Up to four connections on the chosen port; the game itself starts over the following
        // frames.
        Network.InitializeServer(4, _port, false);
        // Waits until the game has started and the connection manager holds its server object.
        Assert.True(FramesUntil(() => GameManager.IsGameStarted && ConnectionManager.Instance.GetNetServer() != null));
        return (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager));
    }

    internal static void StopServer()
    {
        // The quit takes effect on the frame run here, before the ban file and save folder are
        // removed.
        Application.Quit();
        Player.Frame(0.05f);
        GamePrefs.Set(EnumGamePrefs.DedicatedServer, false);
        File.Delete(GameUtils.GetDataDir() + "/" + GamePrefs.GetString(EnumGamePrefs.BanFileName));
        Directory.Delete(WorldUtils.GetSaveGameDir(), true);
        Player.Reset();
    }

    // A host process of its own folder; its output lines are collected as they come.
    static Process Host(string _dir, StringBuilder _output, params string[] _args)
    {
        // Runs Host.dll from the copied folder with dotnet, with arguments added one by one so
        // none needs quoting, and standard output redirected.
        ProcessStartInfo psi = new ProcessStartInfo("dotnet") { WorkingDirectory = _dir, RedirectStandardOutput = true, UseShellExecute = false };
        psi.ArgumentList.Add(Path.Combine(_dir, "Host.dll"));
        foreach (string a in _args)
            psi.ArgumentList.Add(a);
        Process p = Process.Start(psi);
        // Output lines arrive on another thread, so each is appended under a lock on the builder,
        // the same lock Shows takes to read it.
        p.OutputDataReceived += (o, e) => { lock (_output) _output.AppendLine(e.Data); };
        p.BeginOutputReadLine();
        return p;
    }

    static bool Shows(StringBuilder _output, string _text)
    {
        Stopwatch sw = Stopwatch.StartNew();
        // Polls the collected output every 100 ms for up to 60 seconds, searching the whole buffer
        // each time because lines may arrive between polls.
        while (sw.Elapsed.TotalSeconds < 60)
        {
            lock (_output)
            {
                if (_output.ToString().Contains(_text))
                    return true;
            }
            Thread.Sleep(100);
        }
        return false;
    }

    [Fact]
    public void TwoProcessesADedicatedServerAndAClientThatJoinsIt()
    {
        // Each process gets its own copy of the host folder, so their saves and settings stay
        // apart.
        string serverDir = StartTests.HostCopy(), clientDir = StartTests.HostCopy();
        int port = FreePort(), telnetPort = FreePort();
        // The server's settings file sets both free ports and the loopback address; the client
        // needs only the game port in its connect argument.
        File.WriteAllText(Path.Combine(serverDir, "net.xml"), "<ServerSettings><property name=\"ServerPort\" value=\"" + port + "\"/><property name=\"ControlPanelPort\" value=\"" + telnetPort
            + "\"/><property name=\"ServerIP\" value=\"127.0.0.1\"/><property name=\"GameWorld\" value=\"Default\"/><property name=\"GameName\" value=\"TwoProcesses\"/></ServerSettings>");
        StringBuilder server = new StringBuilder(), client = new StringBuilder();
        List<Process> hosts = new List<Process>();
        try
        {
            hosts.Add(Host(serverDir, server, "-batchmode", "-configfile=net.xml", "-dedicated"));
            Assert.True(Shows(server, "Game server listening on port " + port));
            // The client starts only once the server reports that it is listening on the port.
            hosts.Add(Host(clientDir, client, "+connect", "127.0.0.1:" + port));
            Assert.True(Shows(client, "Entered the game as entity"));
            Assert.True(Shows(client, "Chunks received"));
            Assert.True(Shows(server, "Player stats of Player: health"));
            TcpClient telnet = new TcpClient("127.0.0.1", telnetPort);
            // The shutdown command follows the chat line in the same write, each ended with CR LF.
            telnet.GetStream().Write(Encoding.ASCII.GetBytes("say hello\r\nshutdown\r\n"));
            Assert.True(Shows(client, "Chat (PlaintextLocal) 'Server': hello"));
            // The server process must exit on its own within 30 seconds of shutdown, saving before
            // it goes.
            Assert.True(hosts[0].WaitForExit(30000));
            Assert.True(Shows(server, "World saved"));
            Assert.True(Shows(client, "Connection to server closed"));
        }
        finally
        {
            // Any host still running is killed together with its child processes.
            foreach (Process p in hosts)
            {
                if (!p.HasExited)
                    p.Kill(true);
                p.Dispose();
            }
        }
        Directory.Delete(serverDir, true);
        Directory.Delete(clientDir, true);
    }

    [Fact]
    public void ClientEntersReceivesChunksAndBlockChangesAndTheServerSeesItsStats()
    {
        GameManager gm = StartServer(out int port, out int _);
        try
        {
            // Zombies on the server, held still (no AI, no fall): one there before the client enters.
            Func<float, Entity> zombie = x => { Entity e = EntityFactory.CreateEntity(new EntityCreationData { entityClass = EntityClass.FromString("zombie01"), pos = new Vector3(x, 150f, 2.5f) });
                e.isEntityRemote = true; gm.World.SpawnEntityInWorld(e, false); return e; };
            // This zombie exists before the client joins, so it must reach the client through what
            // the server sends on entry.
            Entity before = zombie(-4.5f);
            List<NetPackage> got = new List<NetPackage>();
            NetConnection c = Join(port, 7, "John Doe");
            // The reply carries the entity id the server gave the new player, and the connection
            // manager maps client id 7 to it.
            PlayerIdPacket id = Receive<PlayerIdPacket>(c, got);
            Assert.NotNull(id);
            Assert.Equal("John Doe", ((EntityPlayer)gm.World.GetEntity(id.entityId)).EntityName);
            Assert.Equal(id.entityId, ConnectionManager.Instance.GetEntityIdOfClient(7));
            // At least one chunk follows the player's entry.
            Assert.NotNull(Receive<ChunkPacket>(c, got));

            // A block set on the server at (3,200,3) reaches the client as one change whose bytes
            // equal a packet built here with the same position, value and true flag.
            gm.World.SetBlockRPC(new Vector3i(3, 200, 3), new BlockValue(1));
            SetBlocksPacket blocks = Receive<SetBlocksPacket>(c, got);
            Assert.Equal(Bytes(new SetBlocksPacket(new List<BlockPosType> { new BlockPosType(new Vector3i(3, 200, 3), new BlockValue(1), true) })), Bytes(blocks));
            Assert.Equal(1, (int)gm.World.GetBlock(3, 200, 3).type);

            // A player object on the test side carries the id and name the server gave, with
            // health 42 and score 5, to build the stats package.
            EntityPlayer mine = new GameObject("Mine").AddComponent<EntityPlayer>();
            mine.entityId = id.entityId;
            mine.EntityName = "John Doe";
            mine.Health = 42;
            mine.Score = 5;
            c.EnqueuePackage(new PlayerStatsPackage(mine));
            c.WakeWriterIfQueued();
            Entity2 onServer = (Entity2)gm.World.GetEntity(id.entityId);
            // The server's copy of the player raises its stats flag once the package is processed.
            Assert.True(FramesUntil(() => onServer.bPlayerStatsChanged));
            Assert.Equal(42, onServer.Health);
            Assert.Equal(5, onServer.Score);

            // The zombies appear, move and go on the client's world.
            World client = new World(null, null, new WorldChunkCache(), null, false);
            // Each frame feeds every package whose type name starts with Entity into the client
            // world, drops the rest, ticks entities and compares the copy's position exactly.
            Func<Entity, Vector3, bool> seen = (e, pos) => FramesUntil(() => { foreach (NetPackage p in got.Concat(c.TakeReceivedPackages())) if (p.GetType().Name.StartsWith("Entity")) p.Process(client, null);
                got.Clear(); client.TickEntities(); Entity copy = client.GetEntity(e.entityId); return copy != null && copy.position == pos; });
            Assert.True(seen(before, new Vector3(-4.5f, 150f, 2.5f)));
            Entity z = zombie(2.5f);
            Assert.True(seen(z, new Vector3(2.5f, 150f, 2.5f)));
            // Each move, a small one and then a far one across x and y, must reach the client
            // copy.
            before.SetPosition(new Vector3(-3.5f, 150f, 2.25f));
            Assert.True(seen(before, before.position));
            before.SetPosition(new Vector3(20.5f, 140f, 2.25f));
            Assert.True(seen(before, before.position));
            gm.World.RemoveEntity(z.entityId);
            // Removal on the server must send a destroy package that deletes the copy on the
            // client.
            Assert.True(FramesUntil(() => { foreach (NetPackage p in c.TakeReceivedPackages()) if (p is EntityDestroyPackage) p.Process(client, null); return client.GetEntity(z.entityId) == null; }));
            gm.World.RemoveEntity(before.entityId);

            // Stopping the link makes the server drop the client and its player entity.
            c.Stop();
            Assert.True(FramesUntil(() => ConnectionManager.Instance.GetClients().Count == 0));
            Assert.Null(gm.World.GetEntity(id.entityId));
        }
        finally
        {
            StopServer();
        }
    }

    internal static string ReadUntil(NetworkStream _s, string _text)
    {
        // Frames keep running while waiting so the in-process console can serve the socket. Bytes
        // are read one at a time as chars, and whatever arrived is returned once the text appears
        // or ten seconds pass.
        StringBuilder sb = new StringBuilder();
        Stopwatch sw = Stopwatch.StartNew();
        while (!sb.ToString().Contains(_text) && sw.Elapsed.TotalSeconds < 10)
        {
            Player.Frame(0.05f);
            while (_s.DataAvailable)
                sb.Append((char)_s.ReadByte());
        }
        return sb.ToString();
    }

    [Fact]
    public void TelnetShowsSettingsSaysKicksBansAndShutsTheServerDown()
    {
        StartServer(out int port, out int telnetPort);
        try
        {
            List<NetPackage> got = new List<NetPackage>();
            NetConnection john = Join(port, 7, "John Doe");
            Assert.NotNull(Receive<PlayerIdPacket>(john, got));
            NetConnection bob = Join(port, 8, "Bob");
            Assert.NotNull(Receive<PlayerIdPacket>(bob, new List<NetPackage>()));

            TcpClient telnet = new TcpClient("127.0.0.1", telnetPort);
            NetworkStream r = telnet.GetStream();
            StreamWriter w = new StreamWriter(telnet.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
            // The greeting, read up to its help prompt, shows the server's port.
            Assert.Contains("Server port: " + port, ReadUntil(r, "Press 'help'"));

            w.WriteLine("say hello");
            ChatMessagePacket chat = Receive<ChatMessagePacket>(john, got);
            // The chat text is the rest of the command with its leading space, sent under the name
            // Server.
            Assert.Equal(" hello", chat.message);
            Assert.Equal("Server", chat.senderName);

            // Without a duration, the console answers with its usage text, read up to the word
            // years.
            w.WriteLine("ban bob");
            Assert.Contains("Invalid syntax. Bans user", ReadUntil(r, "years"));
            w.WriteLine("ban zed 2 hours");
            // A name prefix that matches no player is reported back.
            Assert.Contains("No players found starting with 'zed'", ReadUntil(r, "'zed'\r\n"));
            w.WriteLine("kick johndoe too loud");
            Assert.Contains("Kicking Player johndoe", ReadUntil(r, "Kicking"));
            // The kicked client receives the rest of the line, leading space included, as the
            // reason, and its link is asked to stop.
            Assert.Equal(" too loud", Receive<KickPackage>(john, got).reason);
            Assert.True(FramesUntil(() => john.StopRequested));

            // Ban takes a name prefix and a duration of 2 hours, and the banned client's link is
            // asked to stop.
            w.WriteLine("ban bo 2 hours");
            Assert.Contains("Banning Player bo", ReadUntil(r, "Banning"));
            Assert.True(FramesUntil(() => bob.StopRequested));
            // A new connection under the banned name, with a new client id, is refused with a
            // reason starting Banned until.
            NetConnection again = Join(port, 9, "Bob");
            Assert.StartsWith("Banned until", Receive<KickPackage>(again, new List<NetPackage>()).reason);

            // exit ends this telnet session, so a new one is opened to send shutdown.
            w.WriteLine("exit");
            telnet = new TcpClient("127.0.0.1", telnetPort);
            r = telnet.GetStream();
            w = new StreamWriter(telnet.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
            ReadUntil(r, "Press 'help'");
            w.WriteLine("shutdown");
            Assert.Contains("Shutting server down...", ReadUntil(r, "down..."));
            // Shutdown sets the quitting flag, and one more frame lets the world save.
            Assert.True(FramesUntil(() => Application.isQuitting));
            Player.Frame(0.05f);
            Assert.True(File.Exists(WorldUtils.GetSaveGameDir() + "/main.ttw"));
            // The ban line holds name, address and end time separated by #. The time, parsed from
            // the third field, must be about 120 minutes ahead, within 118 to 121.
            string ban = File.ReadAllText(GameUtils.GetDataDir() + "/" + GamePrefs.GetString(EnumGamePrefs.BanFileName));
            Assert.StartsWith("Bob#127.0.0.1#", ban);
            DateTime until = Convert.ToDateTime(ban.Trim().Split('#')[2]);
            Assert.InRange((until - DateTime.Now).TotalMinutes, 118, 121);
        }
        finally
        {
            StopServer();
        }
    }

    // What the packages call on the game.
    class Recorder : INetConnectionCallbacks
    {
        /// <summary>
        /// Each callback appends one string naming the call and its arguments, so order and content
        /// can be compared as a list.
        /// </summary>
        public List<string> calls = new List<string>();
        public void PlayerDenied(string _reason) { calls.Add("denied" + _reason); }
        public void SimpleRPC(int _entityId, SimpleRPCType _type, bool _bFromNetwork, bool _bEditor) { calls.Add("rpc " + _entityId + " " + _type); }
        public void PlaySoundAtEntity(int _entityId, string _audioClip, EnumSoundPlayMode _playMode, bool _bEditor, int _excludePlayer) { calls.Add("sound " + _entityId + " " + _audioClip + " " + _playMode + " " + _excludePlayer); }
        public void SetBlocksOnClients(int _excludeEntityId, SetBlocksPacket _packet) { calls.Add("onclients " + _excludeEntityId); }
        public void ChangeBlocks(List<BlockPosType> _blocks) { calls.Add("blocks " + _blocks.Count); }
        public void LootContainerSlotChangedServer(LootContainer2 _container, int _slot, ItemStack _stack, bool _bWasEmpty) { calls.Add("slot " + _slot); }
        public void LootContainerSetEmptyServer(int _x, int _y, int _z) { calls.Add("empty " + _x + "," + _y + "," + _z); }
        public void RemoveChunk(long _chunkKey) { calls.Add("remove " + _chunkKey); }
        public void RequestToEnterGame(int _clientId, string _playerName) { calls.Add("enter " + _clientId + " " + _playerName); }
        public void PlayerId(int _entityId) { calls.Add("id " + _entityId); }
        public void ChatMessage(EnumGameMessages _type, string _message, int _senderEntityId, string _senderName) { calls.Add("chat " + _type + _message + " " + _senderEntityId + " " + _senderName); }
    }

    static byte[] Bytes(NetPackage _p)
    {
        // Write puts the packet id first, which is why readers below call ReadPacketId before
        // Read.
        MemoryStream ms = new MemoryStream();
        _p.Write(new BinaryWriter(ms));
        return ms.ToArray();
    }

    [Fact]
    public void EachPackageReadsBackWhatItWritesAndProcessDoesItsCall()
    {
        List<BlockPosType> changes = new List<BlockPosType> { new BlockPosType(new Vector3i(1, 2, 3), new BlockValue(4), true) };
        // Thirteen packages of different kinds, with values chosen so each field's round trip can
        // be seen.
        NetPackage[] packages =
        {
            new KickPackage(" bye"), new AddScorePacket(5, 1, 2, 3), new LookAtPacket(5, new Vector3(2.7f, -2.7f, 9f)),
            new PlaySoundPacket(5, "clip", EnumSoundPlayMode.Loop, 6), new SetBlocksPacket(changes), new SimpleRpcPacket(5, SimpleRPCType.OnActivateItem),
            new ChunkRemovePacket(WorldChunkCache.makeKey(-2, 3)), new LootContainerClearPacket(new Vector3i(7, 8, 9)), new ClientPingMessage(),
            new RequestToEnterGamePacket(3, "Ann"), new PlayerIdPacket(12), new ChatMessagePacket(EnumGameMessages.JoinedGame, " hi", -1, "Server"),
            new UpdateLootSlotPacket(1, new LootContainer2(new Chunk(), new Vector3i(1, 2, 3), 9, 0, new Vector2i(2, 2))),
        };
        World world = new World(null, null, new WorldChunkCache(), null, false);
        Recorder rec = new Recorder();
        foreach (NetPackage p in packages)
        {
            byte[] written = Bytes(p);
            BinaryReader reader = new BinaryReader(new MemoryStream(written));
            // The id read from the bytes selects the packet class, and Read fills it from the
            // rest.
            NetPackage back = NetPackage.CreatePacket(NetPackage.ReadPacketId(reader));
            back.Read(reader);
            Assert.Equal(p.GetType(), back.GetType());
            // Writing the read-back packet must give the same bytes, so any field Read drops or
            // changes fails here.
            Assert.Equal(written, Bytes(back));
            back.Process(world, rec);
        }
        // Nine calls from thirteen packages: the score, look-at, ping and loot-slot packages
        // record none. Parts are joined as written, so the kick reason ' bye' gives 'denied bye'.
        Assert.Equal(new[] { "denied bye", "sound 5 clip Loop 6", "blocks 1", "rpc 5 OnActivateItem", "remove " + WorldChunkCache.makeKey(-2, 3), "empty 7,8,9",
            "enter 3 Ann", "id 12", "chat JoinedGame hi -1 Server" }, rec.calls);
        // The look-at position written as (2.7, -2.7, 9) reads back as (2, -2, 9): fractions are
        // cut toward zero, so -2.7 becomes -2 rather than -3.
        BinaryReader r2 = new BinaryReader(new MemoryStream(Bytes(packages[2])));
        NetPackage.ReadPacketId(r2);
        LookAtPacket look = new LookAtPacket();
        look.Read(r2);
        Assert.Equal(new Vector3(2f, -2f, 9f), look.LookAtPosition);
    }

    // One end of the RPC link, as the other process would hold it: frames of the view go to its link.
    class RpcEnd : MonoBehaviour
    {
        public NetConnection link;
        /// <summary>
        /// Called by RPC with a frame for this end; the bytes go to this end's link as incoming
        /// data.
        /// </summary>
        [RPC]
        protected void RPC_RawData_Ch1(int _clientId, byte[] _data) { link.AppendIncomingData(_data); }
    }

    [Fact]
    public void RpcLinkCarriesSmallAndCompressedFramesBothWays()
    {
        Player.Reset();
        try
        {
            ConnectionManager cm = NewConnectionManager();
            RpcEnd server = new GameObject("Server").AddComponent<RpcEnd>();
            RpcEnd client = new GameObject("Client").AddComponent<RpcEnd>();
            // The client object's view takes the server view's id, so both ends name the same
            // view.
            client.gameObject.AddComponent<NetworkView>().viewID = server.gameObject.AddComponent<NetworkView>().viewID;
            // The server end's link to player 9 and the client end's link to the server both run
            // over views and queue work through the connection manager's AddSingleTask.
            server.link = new ClientRpcConnection(server.GetComponent<NetworkView>(), 5, 1, new NetworkPlayer(9, "127.0.0.1", 0), cm.AddSingleTask);
            client.link = new ServerRpcConnection(client.GetComponent<NetworkView>(), 5, 1, cm.AddSingleTask);
            // Only the client link's threads are started here.
            client.link.StartThreads();

            List<BlockPosType> many = new List<BlockPosType>();
            // Forty block changes make a package large enough for its frame to be smaller than its
            // raw bytes.
            for (int i = 0; i < 40; i++)
                many.Add(new BlockPosType(new Vector3i(i, i, i), new BlockValue((uint)i), true));
            server.link.EnqueuePackage(new SimpleRpcPacket(5, SimpleRPCType.OnActivateItem));
            server.link.EnqueuePackage(new SetBlocksPacket(many));
            server.link.WakeWriterIfQueued();
            List<NetPackage> atClient = new List<NetPackage>();
            Assert.Equal(5, Receive<SimpleRpcPacket>(client.link, atClient).entityId);
            Assert.Equal(Bytes(new SetBlocksPacket(many)), Bytes(Receive<SetBlocksPacket>(client.link, atClient)));
            // Fewer bytes were sent than the package's raw length, so the frame was compressed.
            Assert.InRange(server.link.LastSentLength, 1, Bytes(new SetBlocksPacket(many)).Length - 1);

            client.link.EnqueuePackage(new KickPackage("x"));
            client.link.WakeWriterIfQueued();
            Assert.Equal("x", Receive<KickPackage>(server.link, new List<NetPackage>()).reason);
            // A small package going the other way goes out under 500 bytes.
            Assert.True(client.link.LastSentLength < 500);
            server.link.Stop();
            client.link.Stop();
        }
        finally
        {
            Player.Reset();
        }
    }

    [Fact]
    public void BanFileKeepsActiveBansAcrossLoadsSkipsBrokenLinesAndDropsExpiredOnes()
    {
        // A fresh ban file name per run, in the data directory.
        GamePrefs.Set(EnumGamePrefs.BanFileName, "ban-" + Guid.NewGuid().ToString("N") + ".txt");
        string path = GameUtils.GetDataDir() + "/" + GamePrefs.GetString(EnumGamePrefs.BanFileName);
        BanFile bans = new BanFile();
        // One ban lasting an hour and one that ended a minute ago.
        bans.Add("zed", "127.0.0.1", DateTime.Now.AddHours(1));
        bans.Add("old", "127.0.0.2", DateTime.Now.AddMinutes(-1));
        bans.Close();
        // A line without the expected fields is put first, and loading must skip it.
        File.WriteAllText(path, "broken\n" + File.ReadAllText(path));
        BanFile loaded = new BanFile();
        // A ban matches by name from another address, or by address under another name.
        Assert.True(loaded.IsBanned("zed", "other", out DateTime _));
        Assert.True(loaded.IsBanned("x", "127.0.0.1", out DateTime _));
        // An expired ban no longer applies.
        Assert.False(loaded.IsBanned("old", "127.0.0.2", out DateTime _));
        // Cleanup rewrites the file with only the active ban.
        loaded.CleanupBans();
        Assert.Single(File.ReadAllLines(path));
        File.Delete(path);
    }

    static GameServerInfo Info(string _name, string _host, string _ip)
    {
        // A server entry with fixed fields; its string form is what the favourites pref and the
        // parsing constructor work with.
        return new GameServerInfo { GameType = "TestGame", GameName = _name, GameHost = _host, LevelName = "Default", GameMode = "Survival", Version = "Alpha 5", IP = _ip, Port = 26900, CountryCode = "", GUID = "g" };
    }

    static string Row(MonoGameBrowserServerList _list, int _row)
    {
        // Reads the game-name label of one row of a browser list.
        return _list.ServerListTransform.GetChild(_row).GetComponent<MonoGameBrowserServerRow>().lblGameName.text;
    }

    [Fact]
    public void BrowserListsTheSelfRegisteredServerSortsFiltersAndKeepsFavouritesAndPasswords()
    {
        Player.Reset();
        try
        {
            Scenes.RegisterAll();
            // Loads the splash scene and signs in, then waits for the title menu window.
            Player.LoadScene(Scenes.SplashScene);
            Scenes.SignInSteamAccount();
            Assert.True(FramesUntil(() => GameObject.Find("wdwTitleMenu")));
            GamePrefs.Set(EnumGamePrefs.DedicatedServer, false);
            // Two favourites joined with ; as the pref holds them.
            GamePrefs.Set(EnumGamePrefs.FavoriteServersList, Info("Alpha", "Zed", "127.0.0.1") + ";" + Info("Beta", "Amy", "127.0.0.2"));
            GamePrefs.Set(EnumGamePrefs.GameName, "Self");
            MonoBehaviour mono = (MonoBehaviour)UnityEngine.Object.FindObjectOfType(typeof(MainMenuMono));
            SteamMasterServer self = new SteamMasterServer();
            self.Connect(mono);
            // The dedicated flag is true only around the call that starts registration, then
            // cleared before the browser window opens.
            GamePrefs.Set(EnumGamePrefs.DedicatedServer, true);
            mono.StartCoroutine(self.RegisterGame(self.LocalGameInfo));
            GamePrefs.Set(EnumGamePrefs.DedicatedServer, false);
            ((GUIWindowManager)UnityEngine.Object.FindObjectOfType(typeof(GUIWindowManager))).Open(EnumNGUIWindow.ConnectToServer.ToString(), true);
            Transform wdw = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.ConnectToServer);
            MonoGameBrowserServerList all = wdw.Find("lstAllServers").GetComponent<MonoGameBrowserServerList>();
            MonoGameBrowserServerList favs = wdw.Find("lstFavorites").GetComponent<MonoGameBrowserServerList>();

            // The self-registered server must appear as the first row of all servers.
            Assert.True(FramesUntil(() => Row(all, 0) == "Self"));
            // Favourites start as Beta then Alpha; the first header click sorts by name ascending
            // and the second reverses it.
            Assert.Equal(new[] { "Beta", "Alpha" }, new[] { Row(favs, 0), Row(favs, 1) });
            favs.transform.Find("hdrGameName").SendMessage("OnClick");
            Assert.Equal(new[] { "Alpha", "Beta" }, new[] { Row(favs, 0), Row(favs, 1) });
            favs.transform.Find("hdrGameName").SendMessage("OnClick");
            Assert.Equal("Beta", Row(favs, 0));
            // The star on the Self row adds it to favourites, and after one frame a new
            // FavoriteServers reads it back.
            all.ServerListTransform.GetChild(0).Find("Favorite/texStar").SendMessage("OnClick");
            Player.Frame(0.05f);
            FavoriteServers next = new FavoriteServers();
            next.Connect(mono);
            Assert.Contains(next.GetGameServerList(), g => g.GameName == "Self");

            // The search text, ended by a newline, filters the lists, leaving the second
            // favourites row with an empty label.
            wdw.Find("edtSearch").GetComponent<UIInput>().Insert("Alp\n");
            Player.Frame(0.05f);
            Assert.Equal(new[] { "Alpha", "" }, new[] { Row(favs, 0), Row(favs, 1) });

            // Text before the entry's fields is skipped, and a game name containing a colon keeps
            // it.
            GameServerInfo led = new GameServerInfo("lead:" + Info("A:B", "H", "127.0.0.3"));
            Assert.Equal(new[] { "A:B", "127.0.0.3" }, new[] { led.GameName, led.IP });
            // Too few fields leave the name null.
            Assert.Null(new GameServerInfo("too:short").GameName);
            GameServerInfo cached = Info("P", "H", "127.0.0.4");
            cached.Port = 5;
            // The saved password comes back through the entry's string form.
            cached.SavePassword("secret");
            Assert.Equal("secret", new GameServerInfo(cached.ToString()).GetPassword());
            // Saving also writes the password cache pref under the expected key prefix.
            Assert.StartsWith("-1111742957:", GamePrefs.GetString(EnumGamePrefs.ServerPasswordCache));
            self.Disconnect();

            // A game hosted without a password after one with a password asks for none.
            GamePrefs.Set(EnumGamePrefs.ServerPassword, "secret");
            // Whether the local game asks for a password follows the current ServerPassword pref,
            // set or empty.
            Assert.True(new FavoriteServers().LocalGameInfo.IsPasswordProtected);
            GamePrefs.Set(EnumGamePrefs.ServerPassword, string.Empty);
            Assert.False(new FavoriteServers().LocalGameInfo.IsPasswordProtected);
            // No incoming password is left set.
            Assert.Equal(string.Empty, Network.incomingPassword);
        }
        finally
        {
            // The prefs changed here are cleared even when an assertion fails.
            GamePrefs.Set(EnumGamePrefs.ServerPassword, string.Empty);
            GamePrefs.Set(EnumGamePrefs.FavoriteServersList, string.Empty);
            GamePrefs.Set(EnumGamePrefs.ServerPasswordCache, string.Empty);
            Player.Reset();
        }
    }

    // A grey PNG of the size (8-bit grey, unfiltered rows).
    static byte[] GreyPng(int _size, byte _grey)
    {
        // Image rows are zlib-compressed: each row starts with filter byte 0, then one grey byte
        // per pixel.
        MemoryStream idat = new MemoryStream();
        // The stream is left open so idat still holds the compressed bytes after the zlib stream
        // is closed and flushed.
        using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionLevel.Fastest, true))
        {
            for (int y = 0; y < _size; y++)
            {
                z.WriteByte(0);
                for (int x = 0; x < _size; x++)
                    z.WriteByte(_grey);
            }
        }
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        // Three chunks, each written as a 4-byte big-endian length, the ASCII type, the data and
        // four more bytes. The header sets width and height in their last byte only, so _size must
        // stay below 256.
        foreach (var (type, data) in new[] { ("IHDR", new byte[] { 0, 0, 0, (byte)_size, 0, 0, 0, (byte)_size, 8, 0, 0, 0, 0 }), ("IDAT", idat.ToArray()), ("IEND", new byte[0]) })
        {
            png.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            png.Write(Encoding.ASCII.GetBytes(type));
            png.Write(data);
            png.Write(new byte[4]);
        }
        return png.ToArray();
    }

    [Fact]
    public void ConvertDtmWritesRegionFilesFromTheHeightMap()
    {
        // The height map goes where the conversion reads it for the Navezgane world: a 32 by 32
        // image of grey 64.
        string dtm = Application.dataPath + "/Resources/Data/Worlds/Navezgane/dtm.png";
        string regions = WorldUtils.GetSaveGameRegionDirDefault("Navezgane");
        Player.Reset();
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(dtm));
            File.WriteAllBytes(dtm, GreyPng(32, 64));
            // A one-connection server on a free port is set up before the console runs the
            // command.
            Network.InitializeServer(1, FreePort(), false);
            GameConsole console = new GameObject("Console").AddComponent<GameConsole>();
            console.Init(null);
            // convertdtm must write region files, none of them empty.
            console.Execute("convertdtm");
            Assert.NotEmpty(Directory.GetFiles(regions));
            Assert.All(Directory.GetFiles(regions), f => Assert.True(new FileInfo(f).Length > 0));
        }
        finally
        {
            // Both the height map folder and the world's data folder are removed.
            foreach (string dir in new[] { Path.GetDirectoryName(dtm), GameUtils.GetDataPath("Data/Worlds/Navezgane") })
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
            Player.Reset();
        }
    }
}
