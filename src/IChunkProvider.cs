/// <summary>
/// Brings chunks into the world's chunk cache: GetChunk loads or makes the chunk and adds it.
/// </summary>
public interface IChunkProvider
{
    bool Init(World _world);

    void GetChunk(int _x, int _z);

    void SaveAll();

    void ReloadAllChunks();

    void OnUnloadChunk(Chunk _chunk);

    bool IsDecorationsEnabled();

    EnumChunkProviderId GetProviderId();

    void Cleanup();
}
