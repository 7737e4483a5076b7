using System.IO;

/// <summary>
/// A memory stream that goes back to its pool empty.
/// </summary>
public class PooledMemoryStream : MemoryStream, IMemoryPoolableObject
{
    public void Reset()
    {
        SetLength(0);
    }
}
