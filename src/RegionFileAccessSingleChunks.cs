/*
 * Stores each chunk in its own file in the save directory, with the coordinates in the name;
 * ReadDirectory recovers them from existing names, and callers own and close the streams handed
 * out, so Close has nothing to release.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One file per chunk, named r.X.Z.ttc.
/// </summary>
public class RegionFileAccessSingleChunks : RegionFileAccessAbstract
{
    protected static string getFileName(string _dir, int _chunkX, int _chunkZ)
    {
        return _dir + "/r." + _chunkX + "." + _chunkZ + RegionFileCache.cChunkFileExt;
    }

    public override void ReadDirectory(string _dir, HashSet<long> _chunksList)
    {
        if (_dir == null)
            return;
        if (!Directory.Exists(_dir))
        {
            Directory.CreateDirectory(_dir);
            return;
        }
        foreach (FileInfo fi in new DirectoryInfo(_dir).GetFiles("r.*" + RegionFileCache.cChunkFileExt))
        {
            // For a name r.-3.7 plus the extension, the parts are -3 and 7, giving chunk (-3, 7);
            // a non-numeric part makes Convert.ToInt32 throw.
            string[] parts = fi.Name.Replace("r.", string.Empty).Replace(RegionFileCache.cChunkFileExt, string.Empty).Split('.');
            _chunksList.Add(WorldChunkCache.makeKey(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1])));
        }
    }

    public override Stream GetOutputStream(string _dir, int _chunkX, int _chunkZ)
    {
        // FileMode.Create truncates an existing chunk file; FileShare.Read still lets readers open
        // it.
        return new FileStream(getFileName(_dir, _chunkX, _chunkZ), FileMode.Create, FileAccess.Write, FileShare.Read);
    }

    public override Stream GetInputStream(string _dir, int _chunkX, int _chunkZ)
    {
        string name = getFileName(_dir, _chunkX, _chunkZ);
        if (!File.Exists(name))
            return null;
        return new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
    }

    public override void Remove(string _dir, int _chunkX, int _chunkZ)
    {
        File.Delete(getFileName(_dir, _chunkX, _chunkZ));
    }

    public override void Close()
    {
    }
}
