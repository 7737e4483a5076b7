/// <summary>
/// Looks up chunks by chunk coordinates or by a contained world block position.
/// </summary>
public interface IChunkAccess {
    Chunk GetChunk(int chunkX, int chunkY, int chunkZ);
    Chunk GetChunkFromWorldPos(int x, int y, int z);
    Chunk GetChunkFromWorldPos(Vector3i _blockPos);
}
