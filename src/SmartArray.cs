using System.IO;

/// <summary>
/// Nibbles in a 3D grid of (1 &lt;&lt; xBits) x (1 &lt;&lt; yBits) x (1 &lt;&lt; zBits), two to a byte, the
/// even index in the low nibble; the index is x + (z &lt;&lt; xBits) + (y &lt;&lt; (xBits + zBits)).
/// </summary>
public class SmartArray
{
    public byte[] _array;
    public int _halfSize;
    private int xBits, zBits;

    public SmartArray(int _xBits, int _yBits, int _zBits)
    {
        xBits = _xBits;
        zBits = _zBits;
        _halfSize = (1 << (_xBits + _yBits + _zBits)) / 2;
        _array = new byte[_halfSize];
    }

    private int index(int _x, int _y, int _z)
    {
        return _x + (_z << xBits) + (_y << (xBits + zBits));
    }

    public byte get(int _x, int _y, int _z)
    {
        int i = index(_x, _y, _z);
        byte b = _array[i >> 1];
        return (byte)((i & 1) == 0 ? b & 15 : b >> 4);
    }

    public void set(int _x, int _y, int _z, byte _v)
    {
        int i = index(_x, _y, _z);
        byte b = _array[i >> 1];
        _array[i >> 1] = (i & 1) == 0 ? (byte)((b & 0xF0) | (_v & 15)) : (byte)((b & 15) | ((_v & 15) << 4));
    }

    public void read(BinaryReader _br)
    {
        int read = 0;
        while (read < _halfSize)
        {
            int n = _br.Read(_array, read, _halfSize - read);
            if (n <= 0)
                throw new EndOfStreamException();
            read += n;
        }
    }

    public void write(BinaryWriter _bw)
    {
        _bw.Write(_array, 0, _halfSize);
    }
}
