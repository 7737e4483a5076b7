#pragma warning disable SYSLIB0011
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

// The world's storage: GameManager's start, saving and loading, older saves, the block-server
// provider, then the rules they rest on. GameManager, GamePrefs and the block tables are static,
// so these run apart from every other test.
[CollectionDefinition("WorldStorage", DisableParallelization = true)]
public class WorldStorageCollection
{
}

[Collection("WorldStorage")]
public class WorldStorageTests
{
    /// <summary>
    /// Builds the same save path the game writes to, so the asserts can look for its files.
    /// </summary>
    static string GameDir(string _world, string _game)
    {
        return GameUtils.GetDataPath("Data/Worlds") + "/" + _world + "/Saves/" + _game;
    }

    /// <summary>
    /// Each call makes a new GameObject and manager, so a second call starts a separate game from
    /// the same prefs.
    /// </summary>
    static GameManager StartGame()
    {
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.StartGame();
        return gm;
    }

    static void WithGame(string _world, string _game, Action _test)
    {
        // The old values are kept as objects and passed back unchanged in the finally block.
        object[] old = { GamePrefs.GetString(EnumGamePrefs.GameWorld), GamePrefs.GetString(EnumGamePrefs.GameName), GamePrefs.GetBool(EnumGamePrefs.DedicatedServer), GamePrefs.GetInt(EnumGamePrefs.OptionsChunksViewDim) };
        string worldDir = GameUtils.GetDataPath("Data/Worlds") + "/" + _world;
        // A leftover world from an earlier failed run would otherwise be loaded instead of
        // generated.
        if (Directory.Exists(worldDir))
            Directory.Delete(worldDir, true);
        GamePrefs.Set(EnumGamePrefs.GameWorld, _world);
        GamePrefs.Set(EnumGamePrefs.GameName, _game);
        GamePrefs.Set(EnumGamePrefs.DedicatedServer, true);
        // The first test expects this view dimension to give 9 chunks, a 3 by 3 area.
        GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, 2);
        try
        {
            _test();
        }
        finally
        {
            // Runs even when an assert throws, so later tests see the original prefs.
            GamePrefs.Set(EnumGamePrefs.GameWorld, old[0]);
            GamePrefs.Set(EnumGamePrefs.GameName, old[1]);
            GamePrefs.Set(EnumGamePrefs.DedicatedServer, old[2]);
            GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, old[3]);
            if (Directory.Exists(worldDir))
                Directory.Delete(worldDir, true);
        }
    }

    [Fact]
    public void DedicatedStartGeneratesAndSavesTheWorldAndARestartLoadsIt()
    {
        WithGame("WsWorld", "WsGame", () =>
        {
            GameManager gm = StartGame();
            World world = gm.World;
            Assert.Equal(9, world.ChunkCache.Count());
            // x = -5 and z = -3 lie in chunk (-1, -1), which belongs to region r.-1.-1.
            Vector3i pos = new Vector3i(-5, 250, -3);
            world.SetBlock(pos, new BlockValue(7), false, false);
            world.worldTime = 12345;
            // The Unity message runs the manager's quit handler, which must write the files
            // checked below.
            gm.SendMessage("OnApplicationQuit");

            string dir = GameDir("WsWorld", "WsGame");
            Assert.True(File.Exists(dir + "/main.ttw"));
            Assert.True(File.Exists(dir + "/Region/r.0.0.7rg"));
            Assert.True(File.Exists(dir + "/Region/r.-1.-1.7rg"));

            // The save now exists, so this start reads it back.
            World loaded = StartGame().World;
            Assert.Equal(12345ul, loaded.worldTime);
            Assert.Equal(world.Seed, loaded.Seed);
            Assert.Equal(7, loaded.GetBlock(pos).type);
            // Compares every block of every chunk of the first world: 256 layers, each with 256
            // columns indexed by i.
            foreach (Chunk c in world.ChunkCache.GetChunkArray())
            {
                Chunk l = loaded.GetChunk(c.X, c.Z);
                for (int y = 0; y < 256; y++)
                    for (int i = 0; i < 256; i++)
                        Assert.Equal(c.GetBlock(i, y).rawData, l.GetBlock(i, y).rawData);
            }
            // Quits the second game the same way as the first.
            loaded.GetGameManager().SendMessage("OnApplicationQuit");
        });
    }

    // A chunk saved in version 4 to its own file: the block store's meta4 moves to meta3.
    static byte[] LegacyChunkFile(int _x, int _z)
    {
        Chunk c = new Chunk();
        c.X = _x;
        c.Z = _z;
        // Bits 28 and up carry 3; after conversion the test expects 3 in meta3 and 0 in meta4.
        c.SetBlockWithoutNotify(1, 10, 2, new BlockValue(5u | (3u << 28)));
        MemoryStream ms = new MemoryStream();
        // Saves in the current format, then cuts the bytes down to the older layout.
        c.save(new BinaryWriter(ms), new byte[ChunkBlockStore.GetSaveBufferSize()]);
        byte[] v9 = ms.ToArray();
        // Header 12 + 3 * 256 + 1 bytes, then one flag byte per layer; only layer 10 is stored.
        int layer = 12 + 768 + 1 + 11;
        // Keeps the first 1024 bytes of layer 10's data, drops the next 256 and copies the rest.
        // With layer = 792, bytes 1816 to 2071 are left out, so v4 is 256 bytes shorter.
        byte[] v4 = new byte[v9.Length - 256];
        Array.Copy(v9, v4, layer + 1024);
        Array.Copy(v9, layer + 1280, v4, layer + 1024, v9.Length - layer - 1280);

        MemoryStream file = new MemoryStream();
        // An 8-byte header: the letters t t c, a zero, then version 4 as a little-endian int.
        file.Write(new byte[] { (byte)'t', (byte)'t', (byte)'c', 0, 4, 0, 0, 0 }, 0, 8);
        ZipOutputStream zip = new ZipOutputStream(file);
        // Closing the zip then finishes its entry without closing the memory stream.
        zip.IsStreamOwner = false;
        zip.PutNextEntry(new ZipEntry(_x + "/" + _z));
        zip.Write(v4, 0, v4.Length);
        zip.Close();
        return file.ToArray();
    }

    [Fact]
    public void OlderSaveOfOneFilePerChunkIsConvertedAndLoaded()
    {
        WithGame("WsOldWorld", "WsOldGame", () =>
        {
            string regionDir = GameDir("WsOldWorld", "WsOldGame") + "/Region";
            Directory.CreateDirectory(regionDir);
            // The legacy file for chunk (3, -2), named by chunk coordinates.
            File.WriteAllBytes(regionDir + "/r.3.-2.ttc", LegacyChunkFile(3, -2));
            WorldFileHeader header = new WorldFileHeader();
            World world = new World(null, null, new WorldChunkCache(), null, false);
            ChunkProviderDisc provider = new ChunkProviderDisc(header, "WsOldWorld", "WsOldGame");
            provider.Init(world);
            // Asking for the chunk makes the provider find and convert the older file.
            provider.GetChunk(3, -2);
            provider.Cleanup();

            Assert.False(File.Exists(regionDir + "/r.3.-2.ttc"));
            // The converted chunk goes to region (0, -1), since 3 / 32 = 0 and -2 rounds down to
            // -1.
            Assert.True(File.Exists(regionDir + "/r.0.-1.7rg"));
            // World coordinates are 3 * 16 + 1 = 49 and -2 * 16 + 2 = -30.
            BlockValue bv = world.GetBlock(3 * 16 + 1, 10, -2 * 16 + 2);
            Assert.Equal(5, bv.type);
            Assert.Equal(3, bv.meta3);
            Assert.Equal(0, bv.meta4);
            // The only block is at y 10, so column (1, 2) has height 10.
            Assert.Equal(10, world.GetChunk(3, -2).GetHeight(1, 2));
        });
    }

    [Fact]
    public void BlockServerProviderFetchesAChunk()
    {
        // Port 0 lets the system pick a free port, read back through LocalEndpoint.
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        byte[] request = new byte[9];
        Thread serverThread = new Thread(() =>
        {
            using (TcpClient conn = server.AcceptTcpClient())
            {
                NetworkStream s = conn.GetStream();
                // Read can return fewer bytes than asked, so this loops until all 9 request bytes
                // arrive.
                for (int read = 0; read < 9; )
                    read += s.Read(request, read, 9 - read);
                // 65536 type bytes, then three nibble arrays of 32768 bytes each.
                byte[] reply = new byte[65536 + 3 * 32768];
                // The index is x + z * 16 + y * 256, so the first 768 bytes cover y 0 to 2. (15,
                // 2, 15) is index 767 and gets type 7, while (0, 3, 0) is index 768 and stays 0.
                for (int i = 0; i < 256 * 3; i++)
                    reply[i] = 7;
                // Block data nibble of (1, 0, 2): index 1 + 32 is odd, so the high nibble.
                reply[65536 + 2 * 32768 + 16] = 0x90;
                s.Write(reply, 0, reply.Length);
                // Keeps the connection open for two seconds after the reply.
                Thread.Sleep(2000);
            }
        });
        // A background thread does not keep the test process alive.
        serverThread.IsBackground = true;
        serverThread.Start();

        ChunkProviderMCServer provider = new ChunkProviderMCServer("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
        World world = new World(null, null, new WorldChunkCache(), provider, false);
        provider.Init(world);
        provider.GetChunk(-1, 2);
        // The fetch finishes on its own, so this waits up to 500 * 10 ms for the chunk to appear.
        for (int i = 0; i < 500 && world.GetChunk(-1, 2) == null; i++)
            Thread.Sleep(10);
        provider.Cleanup();
        server.Stop();

        // After a leading 1, the coordinates -1 and 2 appear as big-endian 32-bit ints.
        Assert.Equal(new byte[] { 1, 255, 255, 255, 255, 0, 0, 0, 2 }, request);
        Chunk c = world.GetChunk(-1, 2);
        Assert.Equal(7, c.GetBlock(15, 2, 15).type);
        Assert.Equal(0, c.GetBlock(0, 3, 0).type);
        Assert.Equal(9, c.GetBlock(1, 0, 2).meta);
    }

    // More chunks dropped at once than there are save streams, then chunks asked for again as soon
    // as they are dropped.
    [Fact]
    public void DroppedChunksAreSavedAndReadBackBeforeTheyAreWritten()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ws-drop-" + Guid.NewGuid().ToString("N"));
        RegionFileCache cache = new RegionFileCache(dir, dir, 0, true);
        // A changed chunk with block 7 at (5, 10), dropped as soon as it is added.
        Action<int, int> drop = (x, z) =>
        {
            Chunk c = new Chunk();
            c.X = x;
            c.Z = z;
            c.SetBlockRaw(5, 10, new BlockValue(7));
            c.NeedsSaving = true;
            cache.AddChunk(c);
        };
        // Chunks go along the diagonal (i, -i); from i = 60 each one is read back right after it
        // is dropped.
        for (int i = 0; i < 70; i++)
        {
            drop(i, -i);
            if (i >= 60)
                Assert.Equal(7, cache.GetChunk(WorldChunkCache.makeKey(i, -i)).GetBlock(5, 10).type);
        }
        // Then all of the first 60 are read again, now from whatever state the saves have reached.
        for (int i = 0; i < 60; i++)
            Assert.Equal(7, cache.GetChunk(WorldChunkCache.makeKey(i, -i)).GetBlock(5, 10).type);

        // A chunk whose region file can't be written is lost; the chunks after it are still saved.
        Directory.CreateDirectory(Path.Combine(dir, "r.9.9.7rg"));
        // Chunk (300, 300) falls into region 9, 9, whose file path is now a directory.
        drop(300, 300);
        Assert.Null(cache.GetChunk(WorldChunkCache.makeKey(300, 300)));
        // Chunk (70, 70) is in region 2, 2, so it is saved despite the earlier failure.
        drop(70, 70);
        Assert.Equal(7, cache.GetChunk(WorldChunkCache.makeKey(70, 70)).GetBlock(5, 10).type);
        cache.Cleanup();
        Directory.Delete(dir, true);
    }

    [Fact]
    public void RegionSlotsOfNegativeChunksAreReadWhereTheyAreWritten()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ws-region-" + Guid.NewGuid().ToString("N"));
        // 0 and 31 share region 0, -1 and -32 share region -1, and -33 is in region -2.
        int[] xs = { 0, 31, -1, -32, -33 };
        RegionFileAccessMultipleChunks access = new RegionFileAccessMultipleChunks();
        foreach (int x in xs)
        {
            // Each slot holds its own x, so a read from the wrong slot shows up as the wrong
            // number.
            Stream s = access.GetOutputStream(dir, x, x);
            s.Write(BitConverter.GetBytes(x), 0, 4);
            s.Close();
        }
        // -32 is removed, so ReadDirectory must leave it out while -1 in the same region stays.
        access.Remove(dir, -32, -32);
        access.Close();

        // A new instance reads only what the first one left on disk.
        access = new RegionFileAccessMultipleChunks();
        HashSet<long> keys = new HashSet<long>();
        access.ReadDirectory(dir, keys);
        Assert.Equal(new HashSet<long> { WorldChunkCache.makeKey(0, 0), WorldChunkCache.makeKey(31, 31), WorldChunkCache.makeKey(-1, -1), WorldChunkCache.makeKey(-33, -33) }, keys);
        foreach (int x in new[] { 0, 31, -1, -33 })
        {
            byte[] b = new byte[4];
            access.GetInputStream(dir, x, x).Read(b, 0, 4);
            Assert.Equal(x, BitConverter.ToInt32(b, 0));
        }
        access.Close();
        string[] files = Array.ConvertAll(Directory.GetFiles(dir), f => Path.GetFileName(f));
        // Ordinal order puts '-' before '0', which fixes the expected file order.
        Array.Sort(files, StringComparer.Ordinal);
        Assert.Equal(new[] { "r.-1.-1.7rg", "r.-2.-2.7rg", "r.0.0.7rg" }, files);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ChunkLayersReadEveryVersion()
    {
        byte[] buf = new byte[ChunkBlockStore.GetSaveBufferSize()];
        ChunkBlockStore store = new ChunkBlockStore();

        // Version 2: type bytes, then meta and meta2 nibbles.
        MemoryStream v2 = new MemoryStream();
        v2.Write(new byte[256], 0, 256);
        // Byte 33 holds the type of block 33.
        v2.Position = 33;
        v2.WriteByte(6);
        v2.SetLength(256 + 256);
        // Block 33 is odd, so its meta nibble is the high half of byte 256 + 16; 0xA0 gives meta
        // 10.
        v2.Position = 256 + 16;
        v2.WriteByte(0xA0);
        v2.Position = 0;
        store.Read(new BinaryReader(v2), null, 2, false, buf);
        Assert.Equal(6, store.GetBlock(33).type);
        Assert.Equal(10, store.GetBlock(33).meta);
        Assert.Equal(0, store.GetBlock(33).meta2);

        // Version 3: a serialized uint array.
        AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
        uint[] raw = new uint[256];
        raw[200] = 0x00012005;
        MemoryStream v3 = new MemoryStream();
        new BinaryFormatter().Serialize(v3, raw);
        v3.Position = 0;
        store.Read(new BinaryReader(v3), null, 3, false, buf);
        Assert.Equal(0x00012005u, store.GetBlock(200).rawData);

        // The current version keeps the light; the network form leaves it out.
        Chunk c = new Chunk();
        c.X = -3;
        c.Z = 7;
        // The only block is at y 20, with block light above it and sun light below it.
        c.SetBlockWithoutNotify(4, 20, 5, new BlockValue(0x31005u));
        c.setLight(4, 21, 5, 9, Chunk.LIGHT_TYPE.BLOCK);
        c.setLight(4, 19, 5, 11, Chunk.LIGHT_TYPE.SUN);
        MemoryStream disk = new MemoryStream();
        c.save(new BinaryWriter(disk), buf);
        MemoryStream net = new MemoryStream();
        c.write(new BinaryWriter(net), buf);
        Assert.True(Chunk.MAX_VERSION >= 9);

        Chunk d = new Chunk();
        disk.Position = 0;
        d.load(new BinaryReader(disk), Chunk.MAX_VERSION);
        // Load must consume exactly the bytes save wrote.
        Assert.Equal(disk.Length, disk.Position);
        Assert.Equal(-3, d.X);
        Assert.Equal(7, d.Z);
        Assert.Equal(0x31005u, d.GetBlock(4, 20, 5).rawData);
        Assert.Equal(9, d.getLight(4, 21, 5, Chunk.LIGHT_TYPE.BLOCK));
        Assert.Equal(11, d.getLight(4, 19, 5, Chunk.LIGHT_TYPE.SUN));
        // Height 20 comes from the single block at that column.
        Assert.Equal(20, d.GetHeight(4, 5));

        Chunk n = new Chunk();
        net.Position = 0;
        // The network form carries no light, so block light reads 0 and the chunk is flagged for
        // decoration.
        n.read(new BinaryReader(net), uint.MaxValue);
        Assert.Equal(net.Length, net.Position);
        Assert.Equal(0x31005u, n.GetBlock(4, 20, 5).rawData);
        Assert.Equal(0, n.getLight(4, 21, 5, Chunk.LIGHT_TYPE.BLOCK));
        Assert.True(n.NeedsDecoration);
    }
}
