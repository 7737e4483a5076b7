using System.IO;

/// <summary>
/// Ints on the game's link, in the byte order BinaryWriter uses (little endian) both ways.
/// </summary>
public static class NetworkUtils
{
    public static void writeInt(Stream _stream, int _value)
    {
        _stream.Write(new byte[] { (byte)_value, (byte)(_value >> 8), (byte)(_value >> 16), (byte)(_value >> 24) }, 0, 4);
    }

    public static void writeInt(BinaryWriter _writer, int _value)
    {
        _writer.Write(_value);
    }

    /// <summary>
    /// Blocks until four bytes are in; the end of the stream throws, which ends a reader thread.
    /// </summary>
    public static int readInt(Stream _stream)
    {
        byte[] buf = new byte[4];
        int offset = 0;
        while (offset < 4)
        {
            int n = _stream.Read(buf, offset, 4 - offset);
            if (n <= 0)
                throw new EndOfStreamException("Connection closed");
            offset += n;
        }
        return buf[0] | (buf[1] << 8) | (buf[2] << 16) | (buf[3] << 24);
    }

    public static int readInt(BinaryReader _reader)
    {
        return _reader.ReadInt32();
    }
}
