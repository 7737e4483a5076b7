using System.Collections.Generic;
using System.IO;

/// <summary>
/// Where a save directory keeps its chunks: lists them, and opens a chunk for writing or reading.
/// </summary>
public abstract class RegionFileAccessAbstract
{
    public abstract void ReadDirectory(string _dir, HashSet<long> _chunksList);

    public abstract Stream GetOutputStream(string _dir, int _chunkX, int _chunkZ);

    /// <returns>null if the chunk is not stored</returns>
    public abstract Stream GetInputStream(string _dir, int _chunkX, int _chunkZ);

    public abstract void Remove(string _dir, int _chunkX, int _chunkZ);

    public abstract void Close();
}
