/// <summary>
/// Factory hook that hands out a ChunkGameObject whenever one is requested.
/// </summary>
public interface IChunkGameObjectCreator {
    ChunkGameObject CreateChunkGameObject();
}
