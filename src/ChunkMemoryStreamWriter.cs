using System.IO;

/// <summary>
/// Collects one chunk's bytes; Close hands them to the region access and leaves the writer empty
/// for the next chunk.
/// </summary>
public class ChunkMemoryStreamWriter : MemoryStream
{
    private RegionFileAccessMultipleChunks access;
    private string dir;
    private int chunkX, chunkZ;

    public void Init(RegionFileAccessMultipleChunks _access, string _dir, int _chunkX, int _chunkZ)
    {
        access = _access;
        dir = _dir;
        chunkX = _chunkX;
        chunkZ = _chunkZ;
        SetLength(0);
    }

    public override void Close()
    {
        access.Write(dir, chunkX, chunkZ, GetBuffer(), (int)Length);
        SetLength(0);
    }
}
