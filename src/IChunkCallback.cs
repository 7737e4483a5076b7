/// <summary>
/// Receives each chunk as it is added or removed from the world.
/// </summary>
public interface IChunkCallback {
    void OnChunkAdded(Chunk _c);
    void OnChunkRemoved(Chunk _c);
}
