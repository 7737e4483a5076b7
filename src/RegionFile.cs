using System;
using System.IO;

/// <summary>
/// One file r.RX.RZ.7rg holding up to 32 x 32 chunks. The first sector is the table: per slot a
/// 3-byte little-endian sector offset and a sector count. Each chunk starts at its sector with its
/// byte length (int) followed by its bytes. All members are thread-safe.
/// </summary>
public class RegionFile
{
    private const int cSectorSize = 4096;
    private const int cChunksPerSide = 32;
    private const int cSlots = cChunksPerSide * cChunksPerSide;

    private FileStream file;
    private int[] offsets = new int[cSlots];
    private byte[] pages = new byte[cSlots];
    private bool bHeaderDirty;

    public RegionFile(string _dir, int _regionX, int _regionZ)
    {
        if (!Directory.Exists(_dir))
            Directory.CreateDirectory(_dir);
        file = new FileStream(_dir + "/r." + _regionX + "." + _regionZ + "." + RegionFileAccessMultipleChunks.regionFileExt, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
        if (file.Length < cSectorSize)
        {
            file.SetLength(cSectorSize);
            return;
        }
        byte[] header = new byte[cSectorSize];
        readFully(header, cSectorSize);
        for (int i = 0; i < cSlots; i++)
        {
            offsets[i] = header[i * 4] | (header[i * 4 + 1] << 8) | (header[i * 4 + 2] << 16);
            pages[i] = header[i * 4 + 3];
        }
    }

    /// <summary>
    /// The slot of a chunk in its region, the same for global and local coordinates: negative
    /// chunks count down from 31 - |c % 32| as in RegionFileAccessMultipleChunks.
    /// </summary>
    private static int slot(int _chunkX, int _chunkZ)
    {
        int x = _chunkX < 0 ? (cChunksPerSide - 1) - Math.Abs(_chunkX % cChunksPerSide) : _chunkX % cChunksPerSide;
        int z = _chunkZ < 0 ? (cChunksPerSide - 1) - Math.Abs(_chunkZ % cChunksPerSide) : _chunkZ % cChunksPerSide;
        return x + z * cChunksPerSide;
    }

    public void GetLocation(int _chunkX, int _chunkZ, out short _offset, out byte _pages)
    {
        lock (this)
        {
            int s = slot(_chunkX, _chunkZ);
            _offset = (short)offsets[s];
            _pages = pages[s];
        }
    }

    /// <summary>
    /// Copies the chunk's bytes into _dst (emptied first); nothing when the slot is empty.
    /// </summary>
    public void GetChunk(int _chunkX, int _chunkZ, Stream _dst)
    {
        lock (this)
        {
            _dst.SetLength(0);
            int s = slot(_chunkX, _chunkZ);
            if (offsets[s] == 0 || pages[s] == 0)
                return;
            file.Position = (long)offsets[s] * cSectorSize;
            byte[] len = new byte[4];
            readFully(len, 4);
            int length = BitConverter.ToInt32(len, 0);
            byte[] data = new byte[length];
            readFully(data, length);
            _dst.Write(data, 0, length);
        }
    }

    /// <summary>
    /// Stores _len bytes of _buf from _offset in the chunk's slot, in place when they fit and else
    /// at the end of the file. _bSaveHeader writes the table at once, otherwise on Save.
    /// </summary>
    public void WriteChunk(int _chunkX, int _chunkZ, int _len, int _offset, byte[] _buf, bool _bSaveHeader)
    {
        lock (this)
        {
            int s = slot(_chunkX, _chunkZ);
            int needed = (_len + 4 + cSectorSize - 1) / cSectorSize;
            if (needed > byte.MaxValue)
                throw new IOException("Chunk " + _chunkX + "/" + _chunkZ + " too large for a region file: " + _len + " bytes");
            if (offsets[s] == 0 || pages[s] < needed)
            {
                offsets[s] = (int)((file.Length + cSectorSize - 1) / cSectorSize);
                if (offsets[s] > short.MaxValue)
                    throw new IOException("Region file full");
            }
            pages[s] = (byte)needed;
            file.Position = (long)offsets[s] * cSectorSize;
            file.Write(BitConverter.GetBytes(_len), 0, 4);
            file.Write(_buf, _offset, _len);
            long end = (long)(offsets[s] + needed) * cSectorSize;
            if (file.Length < end)
                file.SetLength(end);
            bHeaderDirty = true;
            if (_bSaveHeader)
                Save();
        }
    }

    public void RemoveChunk(int _chunkX, int _chunkZ)
    {
        lock (this)
        {
            int s = slot(_chunkX, _chunkZ);
            offsets[s] = 0;
            pages[s] = 0;
            bHeaderDirty = true;
            Save();
        }
    }

    public void Save()
    {
        lock (this)
        {
            if (!bHeaderDirty || file == null)
                return;
            byte[] header = new byte[cSectorSize];
            for (int i = 0; i < cSlots; i++)
            {
                header[i * 4] = (byte)offsets[i];
                header[i * 4 + 1] = (byte)(offsets[i] >> 8);
                header[i * 4 + 2] = (byte)(offsets[i] >> 16);
                header[i * 4 + 3] = pages[i];
            }
            file.Position = 0;
            file.Write(header, 0, cSectorSize);
            file.Flush();
            bHeaderDirty = false;
        }
    }

    public void Close()
    {
        lock (this)
        {
            if (file == null)
                return;
            Save();
            file.Close();
            file = null;
        }
    }

    private void readFully(byte[] _buf, int _len)
    {
        int read = 0;
        while (read < _len)
        {
            int n = file.Read(_buf, read, _len - read);
            if (n <= 0)
                throw new EndOfStreamException();
            read += n;
        }
    }
}
