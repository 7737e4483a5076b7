using System.IO;
using UnityEngine;

/// <summary>
/// The chunks of a saved game: a chunk comes from the game's region files (or the world's default
/// ones), and one never saved is generated from the world's seed: terrain from Perlin noise over
/// the world's biomes, then the world's decorations. Unloaded chunks stay in the region cache,
/// which writes them when it drops them.
/// </summary>
public class ChunkProviderDisc : IChunkProvider
{
    private const int cMaxChunksInCache = 200;

    protected World world;
    protected WorldFileHeader header;
    protected string levelName;
    protected string gameName;
    protected RegionFileCache regionCache;
    private RegionFileCache terrainCache;
    private ITerrainGenerator terrainGenerator;
    private IWorldDecorator worldDecorator;
    private bool bDecorationsEnabled = true;
    private object generateLock = new object();
    public int ChunksLoaded;
    public int ChunksGenerated;

    public ChunkProviderDisc(WorldFileHeader _header, string _levelName, string _gameName)
    {
        header = _header;
        levelName = _levelName;
        gameName = _gameName;
    }

    public virtual bool IsConnected()
    {
        return true;
    }

    public string GetSaveRegionDir()
    {
        return GameUtils.GetDataPath("Data/Worlds") + "/" + levelName + "/Saves/" + gameName + "/Region";
    }

    public virtual bool Init(World _world)
    {
        world = _world;
        if (header != null)
        {
            world.ChunkMinPos = header.chunkMinPos;
            world.ChunkMaxPos = header.chunkMaxPos;
        }
        if (world.IsEditor())
        {
            string terrainDir = GameUtils.GetDataPath("Data/Worlds") + "/" + levelName + "/Saves/" + gameName + "/Terrain";
            terrainCache = new RegionFileCache(terrainDir, terrainDir, 0, true);
        }
        // A game saved one file per chunk is converted to region files first.
        if (Directory.Exists(GetSaveRegionDir()) && RegionFileAccessMultipleChunks.NeedsConversation(GetSaveRegionDir()))
            RegionFileAccessMultipleChunks.ConvertChunkFilesToRegionFile(null, GetSaveRegionDir());
        regionCache = new MyRegionFileCache(world, this, terrainCache, WorldUtils.GetSaveGameRegionDirDefault(levelName), GetSaveRegionDir(), cMaxChunksInCache, true);
        WorldBiomeProvider biomeProvider = new WorldBiomeProvider(world.Seed);
        terrainGenerator = new TerrainFromPerlinNoise(world, biomeProvider);
        worldDecorator = new WorldDecorator(world, biomeProvider);
        return true;
    }

    public bool IsDecorationsEnabled()
    {
        return bDecorationsEnabled;
    }

    public virtual EnumChunkProviderId GetProviderId()
    {
        return EnumChunkProviderId.Disc;
    }

    /// <summary>
    /// Adds the chunk to the world's cache: from the region cache or disk if it was saved, else
    /// generated.
    /// </summary>
    public virtual void GetChunk(int _x, int _z)
    {
        long key = WorldChunkCache.makeKey(_x, _z);
        if (world.ChunkCache.ContainsChunk(key))
            return;
        Chunk chunk = regionCache.GetChunk(key);
        if (chunk != null)
        {
            regionCache.RemoveChunk(key);
            ChunksLoaded++;
        }
        else
        {
            chunk = GenerateChunk(_x, _z);
            ChunksGenerated++;
        }
        lock (world.ChunkCache.GetSyncRoot())
        {
            if (!world.ChunkCache.ContainsChunk(key))
            {
                world.ChunkCache.AddChunk(chunk);
                return;
            }
        }
        Chunk.Pool.FreeSync(chunk);
    }

    /// <summary>
    /// The same seed and position always give the same chunk.
    /// </summary>
    public Chunk GenerateChunk(int _x, int _z)
    {
        Chunk chunk = Chunk.Pool.AllocSync(true);
        chunk.X = _x;
        chunk.Z = _z;
        lock (generateLock)
        {
            System.Random rand = new System.Random(world.Seed ^ (_x * 73856093) ^ (_z * 19349663));
            terrainGenerator.GenerateTerrain(world, chunk, rand);
            if (bDecorationsEnabled)
                worldDecorator.Decorate(world, chunk, rand);
        }
        chunk.ResetStability();
        chunk.NeedsSaving = true;
        return chunk;
    }

    /// <summary>
    /// Writes every changed chunk, loaded or cached, and waits for the writes.
    /// </summary>
    public virtual void SaveAll()
    {
        regionCache.MakePersistent(world.ChunkCache, false);
        regionCache.WaitSaveDone();
    }

    public virtual void ReloadAllChunks()
    {
        foreach (Chunk c in regionCache.GetChunkArray())
        {
            regionCache.RemoveChunk(WorldChunkCache.makeKey(c.X, c.Z));
            Chunk.Pool.FreeSync(c);
        }
    }

    public virtual void OnUnloadChunk(Chunk _chunk)
    {
        regionCache.AddChunk(_chunk);
    }

    public virtual void Cleanup()
    {
        if (regionCache != null)
            regionCache.Cleanup();
        if (terrainCache != null)
            terrainCache.Cleanup();
    }
}
