/*
 * Runs a server with StartServer, joins raw client links with Join, and reads what the server
 * sends through Receive and ReceiveWhere. Those helpers drain a link's received packages into a
 * list kept for each client, so packages not asked for yet stay there for later checks. To see
 * what a client would show, the tests process its spawn, position and stats packages into a
 * separate World and tick that world's entities until they match. Each server test stops the
 * server in its finally block. Tests that change the static GamePrefs or GameStats put the old
 * values back there too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// Players among players: their moves, their spawns on the other clients, the server's clock, the
// engine's connect (password, refusal) and the address a ban keeps.
public partial class NetworkTests
{
    // Frames until the link holds a package of the type that fits (collected into _got).
    static T ReceiveWhere<T>(NetConnection _c, List<NetPackage> _got, Func<T, bool> _fits) where T : NetPackage
    {
        // Every package drained here stays in _got, including those of other types, so a later
        // call for another type, or for the same type with another test, still finds them without
        // waiting.
        FramesUntil(() => { _got.AddRange(_c.TakeReceivedPackages()); return _got.OfType<T>().Any(_fits); });
        // FirstOrDefault gives null when FramesUntil gave up before any collected package fitted,
        // so callers that dereference the result fail there.
        return _got.OfType<T>().FirstOrDefault(_fits);
    }

    [Fact]
    public void JoinedPlayersSeeEachOtherTheServerFollowsTheirMovesAndPassesThemOn()
    {
        GameManager gm = StartServer(out int port, out int _);
        try
        {
            List<NetPackage> gotA = new List<NetPackage>(), gotB = new List<NetPackage>();
            // The clock is set before the join so the world info can be bounded on both sides: at
            // least 5000, and at most what the server's clock reads after it has kept ticking
            // since the package was sent.
            gm.World.worldTime = 5000;
            NetConnection a = Join(port, 11, "Ann");
            // The id the server gave the first client's player entity; later packages are matched
            // against it.
            int ann = Receive<PlayerIdPacket>(a, gotA).entityId;
            NetPackageWorldInfo info = Receive<NetPackageWorldInfo>(a, gotA);
            Assert.Equal(GamePrefs.GetInt(EnumGamePrefs.DayNightLength), info.dayNightLength);
            Assert.InRange(info.worldTime, 5000UL, gm.World.worldTime);
            NetConnection b = Join(port, 12, "Ben");
            int ben = Receive<PlayerIdPacket>(b, gotB).entityId;
            // The one who came later is told of the one there, and the one there of the newcomer, as players.
            Assert.Equal(EntityClass.FromString("player"), ReceiveWhere<EntitySpawnPackage>(b, gotB, p => p.CreationData.id == ann).CreationData.entityClass);
            Assert.NotNull(ReceiveWhere<EntitySpawnPackage>(a, gotA, p => p.CreationData.id == ben));
            // The second client is not sent a spawn of its own player.
            Assert.DoesNotContain(gotB.OfType<EntitySpawnPackage>(), p => p.CreationData.id == ben);

            // Ann's client sends her move: the server moves her, streams chunks there and passes the move to Ben.
            EntityPlayer mine = new GameObject("Mine").AddComponent<EntityPlayer>();
            mine.entityId = ann;
            mine.SetPosition(new Vector3(150.5f, 40f, 0.5f));
            a.EnqueuePackage(new EntityPositionPacket(mine));
            // Each send in these tests pairs EnqueuePackage with WakeWriterIfQueued.
            a.WakeWriterIfQueued();
            Entity onServer = gm.World.GetEntity(ann);
            // A squared distance under 0.001 means the positions agree within about 0.03 units
            // (the square root of 0.001 is about 0.0316).
            Assert.True(FramesUntil(() => (onServer.position - mine.position).sqrMagnitude < 0.001f));
            // Waits until the server's world has a chunk at the new position, about 150 units
            // along x.
            Assert.True(FramesUntil(() => gm.World.GetChunkFromWorldPos(150, 40, 0) != null));
            World benWorld = new World(null, null, new WorldChunkCache(), null, false);
            // The spawn package found at the earlier check is still in gotB, so this returns it at
            // once and creates the player in the second client's world.
            ReceiveWhere<EntitySpawnPackage>(b, gotB, p => p.CreationData.id == ann).Process(benWorld, null);
            // Each frame, only position packets are processed, both those already collected and
            // newly arrived ones. gotB is then cleared so none is applied twice, and the world is
            // ticked so the entity takes up the received position.
            Assert.True(FramesUntil(() => { foreach (NetPackage p in gotB.Concat(b.TakeReceivedPackages())) if (p is EntityPositionPacket) p.Process(benWorld, null);
                gotB.Clear(); benWorld.TickEntities(); return (benWorld.GetEntity(ann).position - mine.position).sqrMagnitude < 0.001f; }));

            // Ben leaves: Ann's client removes him.
            b.Stop();
            Assert.NotNull(ReceiveWhere<EntityDestroyPackage>(a, gotA, p => p.EntityId == ben));
            a.Stop();
        }
        finally
        {
            StopServer();
        }
    }

    [Fact]
    public void AJoinedPlayerIsReachedByTheServersExplosions()
    {
        GameManager gm = StartServer(out int port, out int _);
        try
        {
            NetConnection a = Join(port, 13, "Ann");
            Entity2 onServer = (Entity2)gm.World.GetEntity(Receive<PlayerIdPacket>(a, new List<NetPackage>()).entityId);
            // The explosion is centred 2 units along x from the player's belly position, close
            // enough that its damage reaches the player.
            gm.ExplosionServer(onServer.getBellyPosition() + new Vector3(2f, 0f, 0f), Quaternion.identity, 0, 0, 4, -1, 0f);
            // Health dropping below its default shows the blast damaged the joined player's entity
            // on the server.
            Assert.True(FramesUntil(() => onServer.Health < Entity2.DefaultHealth));
            a.Stop();
        }
        finally
        {
            StopServer();
        }
    }

    [Fact]
    public void AJoinedPlayerBuildsFreelyAsTheServerSaysAndItsBlockChangesReachTheServerAndTheOthers()
    {
        // Both settings are read first so the finally block can restore them; the test changes
        // them and they are shared with other tests.
        bool build = GamePrefs.GetBool(EnumGamePrefs.BuildCreate), cheat = GameStats.GetBool(EnumGameStats.IsCheatMode);
        // BuildCreate is set before the server starts, so the stats the server sends on join
        // already carry it.
        GamePrefs.Set(EnumGamePrefs.BuildCreate, true);
        GameManager gm = StartServer(out int port, out int _);
        try
        {
            List<NetPackage> gotA = new List<NetPackage>(), gotB = new List<NetPackage>();
            NetConnection a = Join(port, 31, "Ann"), b = Join(port, 32, "Ben");
            GameStatsPacket stats = Receive<GameStatsPacket>(a, gotA);
            // Cheat mode is cleared locally first, so it can only be true afterwards if processing
            // the server's stats packet set it.
            GameStats.Set(EnumGameStats.IsCheatMode, false);
            stats.Process(null, null);
            Assert.True(GameStats.GetBool(EnumGameStats.IsCheatMode));
            // Waiting for the second player's id makes sure that client has joined before the
            // block is placed.
            Receive<PlayerIdPacket>(b, gotB);

            // Ann's block change (as her client's SetBlockRPC sends it) lands in the server's world and reaches Ben.
            SetBlocksPacket placed = new SetBlocksPacket(new List<BlockPosType> { new BlockPosType(new Vector3i(5, 200, 5), Block.FindBlock("planks"), true) });
            a.EnqueuePackage(placed);
            a.WakeWriterIfQueued();
            Assert.True(FramesUntil(() => gm.World.GetBlock(5, 200, 5).type == Block.FindBlock("planks").type));
            // The second client receives a package whose bytes equal what the first client sent.
            Assert.Equal(Bytes(placed), Bytes(Receive<SetBlocksPacket>(b, gotB)));
            a.Stop();
            b.Stop();
        }
        finally
        {
            GamePrefs.Set(EnumGamePrefs.BuildCreate, build);
            GameStats.Set(EnumGameStats.IsCheatMode, cheat);
            StopServer();
        }
    }

    [Fact]
    public void AListenHostsOwnPlayerIsSpawnedOnAJoinedClientAndItsMovesFollow()
    {
        // With false, the server runs with a player of its own, as the spawn window and
        // gm.myPlayer below show.
        GameManager gm = StartServer(out int port, out int _, false);
        try
        {
            Assert.True(FramesUntil(() => gm.windowManager != null && gm.windowManager.IsWindowOpen(SpawnWindow.ID)));
            // The key is held down for a single frame and then released, which spawns the host's
            // player from the spawn window.
            Input.SetKey(CustomInputs.Instance.inputKey[8], true);
            Player.Frame(0.05f);
            Input.SetKey(CustomInputs.Instance.inputKey[8], false);
            EntityPlayerLocal host = gm.myPlayer;
            Assert.True(FramesUntil(() => host.Spawned));
            List<NetPackage> got = new List<NetPackage>();
            NetConnection a = Join(port, 33, "Ann");
            World annWorld = new World(null, null, new WorldChunkCache(), null, false);
            EntitySpawnPackage spawn = ReceiveWhere<EntitySpawnPackage>(a, got, p => p.CreationData.id == host.entityId);
            Assert.Equal(EntityClass.FromString("player"), spawn.CreationData.entityClass);
            spawn.Process(annWorld, null);
            // Moves the host 40 units along x after the joined client has spawned it, so only the
            // position updates can bring its copy there.
            host.SetPosition(host.position + new Vector3(40f, 0f, 0f));
            // Both plain and relative position packages are applied. Agreement within one unit
            // (squared distance below 1) is enough here.
            Assert.True(FramesUntil(() => { foreach (NetPackage p in got.Concat(a.TakeReceivedPackages())) if (p is EntityPositionPacket || p is EntityRelPosAndRotationPackage) p.Process(annWorld, null);
                got.Clear(); annWorld.TickEntities(); return (annWorld.GetEntity(host.entityId).position - host.position).sqrMagnitude < 1f; }));
            a.Stop();
        }
        finally
        {
            StopServer();
        }
    }

    [Fact]
    public void AJoinedPlayersNameAndScoreReachTheOtherClientsForTheirScoreboard()
    {
        GameManager gm = StartServer(out int port, out int _);
        try
        {
            List<NetPackage> gotA = new List<NetPackage>(), gotB = new List<NetPackage>();
            NetConnection a = Join(port, 34, "Ann");
            Receive<PlayerIdPacket>(a, gotA);
            NetConnection b = Join(port, 35, "Ben");
            int ben = Receive<PlayerIdPacket>(b, gotB).entityId;
            World annWorld = new World(null, null, new WorldChunkCache(), null, false);
            // Processing the second player's spawn into the first client's world gives the stats
            // package below a player entry to update.
            ReceiveWhere<EntitySpawnPackage>(a, gotA, p => p.CreationData.id == ben).Process(annWorld, null);
            EntityPlayer mine = new GameObject("Mine").AddComponent<EntityPlayer>();
            mine.entityId = ben;
            mine.EntityName = "Ben";
            mine.Score = 7;
            b.EnqueuePackage(new PlayerStatsPackage(mine));
            b.WakeWriterIfQueued();
            // Takes the first stats package to arrive from any player; in this test only the
            // second client sends one.
            ReceiveWhere<PlayerStatsPackage>(a, gotA, p => true).Process(annWorld, null);
            // The scoreboard lists the world's players by name and score.
            EntityPlayer shown = annWorld.Players.dict[ben];
            Assert.Equal("Ben", shown.EntityName);
            Assert.Equal(7, shown.Score);
            a.Stop();
            b.Stop();
        }
        finally
        {
            StopServer();
        }
    }

    [Fact]
    public void WorldInfoReadsBackAndSetsTheClientsClock()
    {
        MemoryStream ms = new MemoryStream();
        // The constructor takes the world time first and the day-night length second, matching the
        // two checks after Process.
        new NetPackageWorldInfo(123456UL, 25).Write(new BinaryWriter(ms));
        BinaryReader reader = new BinaryReader(new MemoryStream(ms.ToArray()));
        // The reader first yields the packet id, CreatePacket builds an empty packet of that type,
        // and Read fills it from the remaining bytes.
        NetPackage back = NetPackage.CreatePacket(NetPackage.ReadPacketId(reader));
        back.Read(reader);
        World world = new World(null, null, new WorldChunkCache(), null, false);
        // Processing the packet overwrites the shared DayNightLength pref, so its old value is
        // kept for the finally block.
        int old = GamePrefs.GetInt(EnumGamePrefs.DayNightLength);
        try
        {
            back.Process(world, null);
            Assert.Equal(123456UL, world.worldTime);
            Assert.Equal(25, GamePrefs.GetInt(EnumGamePrefs.DayNightLength));
            Assert.NotNull(world.worldTicks);
        }
        finally
        {
            GamePrefs.Set(EnumGamePrefs.DayNightLength, old);
        }
    }

    [Fact]
    public void ConnectChecksThePasswordAndAFailedOneStaysInTheMenuWithTheError()
    {
        // Reset puts the player back to a fresh state before the title menu is loaded through the
        // splash scene and sign-in.
        Player.Reset();
        int port = FreePort();
        NetServer server = new NetServer(port, null);
        try
        {
            Scenes.RegisterAll();
            Player.LoadScene(Scenes.SplashScene);
            Scenes.SignInSteamAccount();
            Assert.True(FramesUntil(() => GameObject.Find("wdwTitleMenu")));
            GUIWindowManager wm = (GUIWindowManager)UnityEngine.Object.FindObjectOfType(typeof(GUIWindowManager));
            MainMenuWindow box = wm.GetWindow<MainMenuWindow>(MainMenuWindow.ID);
            // Cleared so a level load that starts only after a successful connect can be told
            // apart from leftovers.
            ConnectionManager.LevelLoadOperation = null;
            // This is the password the server requires from incoming connections.
            Network.incomingPassword = "secret";

            // Two failures are tried in turn: a wrong password on the listening server gives
            // InvalidPassword, and a fresh free port with nothing listening gives
            // ConnectionFailed.
            foreach ((int to, string password, NetworkConnectionError error) in new[] { (port, "wrong", NetworkConnectionError.InvalidPassword), (FreePort(), "", NetworkConnectionError.ConnectionFailed) })
            {
                ConnectionManager.Instance.Connect("127.0.0.1", to, password);
                Assert.True(FramesUntil(() => box.IsOpen));
                // The box shows its title and error text one after the other; together they must
                // read as the connect error.
                Assert.Equal("Error connecting to server: " + error, box.title + box.error);
                Assert.False(Network.isClient);
                Assert.Null(ConnectionManager.LevelLoadOperation);
                // Closing the box lets the next attempt's wait see it open again.
                wm.Close(box);
            }
            // With the right password the connection goes through, a level load starts and the
            // player counts as a client.
            ConnectionManager.Instance.Connect("127.0.0.1", port, "secret");
            Assert.True(FramesUntil(() => ConnectionManager.LevelLoadOperation != null));
            Assert.True(Network.isClient);
            Assert.Equal("127.0.0.1", Network.player.ipAddress);
        }
        finally
        {
            Player.Reset();
            server.Disconnect();
            ConnectionManager.LevelLoadOperation = null;
        }
    }

    [Fact]
    public void AServerCannotStartOnAPortInUse()
    {
        Player.Reset();
        // Port 0 lets the system pick a free port, which the listener then holds for the whole
        // test.
        TcpListener taken = new TcpListener(IPAddress.Loopback, 0);
        taken.Start();
        try
        {
            // Starting a server on the port the listener holds must fail with this error and leave
            // the player as no server.
            Assert.Equal(NetworkConnectionError.CreateSocketOrThreadFailure, Network.InitializeServer(4, ((IPEndPoint)taken.LocalEndpoint).Port, false));
            Assert.False(Network.isServer);
        }
        finally
        {
            taken.Stop();
        }
    }

    [Fact]
    public void ABanKeepsTheAddressOfTheBannedClientsLink()
    {
        GameManager gm = StartServer(out int port, out int _);
        try
        {
            // The client's own end is bound to a second loopback address, so the server sees it at
            // an address no other client uses.
            TcpClient erin = new TcpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0));
            erin.Connect(IPAddress.Loopback, port);
            // The raw link sends only the client id, and the server registers a client under that
            // id.
            NetworkUtils.writeInt(erin.GetStream(), 21);
            Assert.True(FramesUntil(() => ConnectionManager.Instance.GetClients().Any(ci => ci.clientId == 21)));
            Assert.Equal("127.0.0.2", ConnectionManager.Instance.GetClients().First(ci => ci.clientId == 21).networkPlayer.ipAddress);
            ConnectionManager.Instance.RequestToEnterGame(21, "Erin");
            // The ban names the player by name, with a duration of 2 hours.
            gm.GetComponent<GameConsole>().QueueCommandLine("ban Erin 2 hours");
            // The banned client is dropped, leaving the server with no clients.
            Assert.True(FramesUntil(() => ConnectionManager.Instance.GetClients().Count == 0));
            // A different name at the banned client's address still counts as banned, so the ban
            // holds the link's address and not just the name; the plain loopback address stays
            // allowed.
            Assert.True(gm.banFile.IsBanned("Someone", "127.0.0.2", out DateTime _));
            Assert.False(gm.banFile.IsBanned("Someone", "127.0.0.1", out DateTime _));
            erin.Close();
        }
        finally
        {
            StopServer();
        }
    }
}
