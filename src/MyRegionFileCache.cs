/// <summary>
/// Saving a chunk also stores a terrain copy when the world is in the editor and the chunk provider
/// has decorations disabled. The copy is a fresh pooled chunk at the same X/Z, filled by
/// Chunk.ToTerrain, marked as not needing decoration, and added to the terrain region cache. The
/// normal base save always runs afterwards and supplies the result.
/// </summary>
internal class MyRegionFileCache : RegionFileCache
{
    private RegionFileCache m_TerrainRegionCache;
    private World m_World;
    private IChunkProvider m_ChunkProvider;

    public MyRegionFileCache(World _world, IChunkProvider _chunkProvider, RegionFileCache _terrainRegionCache, string _loadDirectory, string _saveDirectory, int _maxChunksInCache, bool _bAutoSaveOnChunkDrop)
        : base(_loadDirectory, _saveDirectory, _maxChunksInCache, _bAutoSaveOnChunkDrop)
    {
        m_TerrainRegionCache = _terrainRegionCache;
        m_World = _world;
        m_ChunkProvider = _chunkProvider;
    }

    public override bool SaveChunk(Chunk _chunk)
    {
        if (m_World.IsEditor() && !m_ChunkProvider.IsDecorationsEnabled())
        {
            Chunk terrainChunk = Chunk.Cache.AllocSync(true);
            terrainChunk.X = _chunk.X;
            terrainChunk.Z = _chunk.Z;
            Chunk.ToTerrain(_chunk, terrainChunk);
            terrainChunk.NeedsDecoration = false;
            m_TerrainRegionCache.AddChunk(terrainChunk);
        }
        return base.SaveChunk(_chunk);
    }
}
