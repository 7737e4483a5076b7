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
        FramesUntil(() => { _got.AddRange(_c.TakeReceivedPackages()); return _got.OfType<T>().Any(_fits); });
        return _got.OfType<T>().FirstOrDefault(_fits);
    }

    [Fact]
    public void JoinedPlayersSeeEachOtherTheServerFollowsTheirMovesAndPassesThemOn()
    {
        GameManager gm = StartServer(out int port, out int _);
        try
        {
            List<NetPackage> gotA = new List<NetPackage>(), gotB = new List<NetPackage>();
            gm.World.worldTime = 5000;
            NetConnection a = Join(port, 11, "Ann");
            int ann = Receive<PlayerIdPacket>(a, gotA).entityId;
            NetPackageWorldInfo info = Receive<NetPackageWorldInfo>(a, gotA);
            Assert.Equal(GamePrefs.GetInt(EnumGamePrefs.DayNightLength), info.dayNightLength);
            Assert.InRange(info.worldTime, 5000UL, gm.World.worldTime);
            NetConnection b = Join(port, 12, "Ben");
            int ben = Receive<PlayerIdPacket>(b, gotB).entityId;
            // The one who came later is told of the one there, and the one there of the newcomer, as players.
            Assert.Equal(EntityClass.FromString("player"), ReceiveWhere<EntitySpawnPackage>(b, gotB, p => p.CreationData.id == ann).CreationData.entityClass);
            Assert.NotNull(ReceiveWhere<EntitySpawnPackage>(a, gotA, p => p.CreationData.id == ben));
            Assert.DoesNotContain(gotB.OfType<EntitySpawnPackage>(), p => p.CreationData.id == ben);

            // Ann's client sends her move: the server moves her, streams chunks there and passes the move to Ben.
            EntityPlayer mine = new GameObject("Mine").AddComponent<EntityPlayer>();
            mine.entityId = ann;
            mine.SetPosition(new Vector3(150.5f, 40f, 0.5f));
            a.EnqueuePackage(new EntityPositionPacket(mine));
            a.WakeWriterIfQueued();
            Entity onServer = gm.World.GetEntity(ann);
            Assert.True(FramesUntil(() => (onServer.position - mine.position).sqrMagnitude < 0.001f));
            Assert.True(FramesUntil(() => gm.World.GetChunkFromWorldPos(150, 40, 0) != null));
            World benWorld = new World(null, null, new WorldChunkCache(), null, false);
            ReceiveWhere<EntitySpawnPackage>(b, gotB, p => p.CreationData.id == ann).Process(benWorld, null);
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
    public void WorldInfoReadsBackAndSetsTheClientsClock()
    {
        MemoryStream ms = new MemoryStream();
        new NetPackageWorldInfo(123456UL, 25).Write(new BinaryWriter(ms));
        BinaryReader reader = new BinaryReader(new MemoryStream(ms.ToArray()));
        NetPackage back = NetPackage.CreatePacket(NetPackage.ReadPacketId(reader));
        back.Read(reader);
        World world = new World(null, null, new WorldChunkCache(), null, false);
        int old = GamePrefs.GetInt(EnumGamePrefs.DayNightLength);
        try
        {
            back.Process(world, null);
            Assert.Equal(123456UL, world.worldTime);
            Assert.Equal(25, GamePrefs.GetInt(EnumGamePrefs.DayNightLength));
            Assert.NotNull(world.ᡦᙃ);
        }
        finally
        {
            GamePrefs.Set(EnumGamePrefs.DayNightLength, old);
        }
    }

    [Fact]
    public void ConnectChecksThePasswordAndAFailedOneStaysInTheMenuWithTheError()
    {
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
            ConnectionManager.LevelLoadOperation = null;
            Network.incomingPassword = "secret";

            foreach ((int to, string password, NetworkConnectionError error) in new[] { (port, "wrong", NetworkConnectionError.InvalidPassword), (FreePort(), "", NetworkConnectionError.ConnectionFailed) })
            {
                ConnectionManager.Instance.Connect("127.0.0.1", to, password);
                Assert.True(FramesUntil(() => box.IsOpen));
                Assert.Equal("Error connecting to server: " + error, box.title + box.error);
                Assert.False(Network.isClient);
                Assert.Null(ConnectionManager.LevelLoadOperation);
                wm.Close(box);
            }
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
        TcpListener taken = new TcpListener(IPAddress.Loopback, 0);
        taken.Start();
        try
        {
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
            TcpClient erin = new TcpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0));
            erin.Connect(IPAddress.Loopback, port);
            NetworkUtils.writeInt(erin.GetStream(), 21);
            Assert.True(FramesUntil(() => ConnectionManager.Instance.ᤒ().Any(ci => ci.clientId == 21)));
            Assert.Equal("127.0.0.2", ConnectionManager.Instance.ᤒ().First(ci => ci.clientId == 21).networkPlayer.ipAddress);
            ConnectionManager.Instance.RequestToEnterGame(21, "Erin");
            gm.GetComponent<GameConsole>().ᝈᙂ("ban Erin 2 hours");
            Assert.True(FramesUntil(() => ConnectionManager.Instance.ᤒ().Count == 0));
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
