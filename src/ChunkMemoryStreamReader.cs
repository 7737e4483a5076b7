using System.IO;

/// <summary>
/// Holds one chunk's bytes read from a region file; it is reused, so Close keeps it open.
/// </summary>
public class ChunkMemoryStreamReader : MemoryStream
{
    public override void Close()
    {
    }
}
