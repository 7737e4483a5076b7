/// <summary>
/// A 2D array indexed from MinPos (inclusive) to MaxPos (exclusive), centred on 0 and rounded out
/// to whole chunks.
/// </summary>
public class ArrayWithOffset<T>
{
    public Vector2i MinPos;
    public Vector2i MaxPos;
    private T[,] data;

    public ArrayWithOffset(int _width, int _height)
    {
        int w = ((_width + WorldAccess.ChunkBlockXDim - 1) / WorldAccess.ChunkBlockXDim + 1) / 2 * WorldAccess.ChunkBlockXDim;
        int h = ((_height + WorldAccess.ChunkBlockZDim - 1) / WorldAccess.ChunkBlockZDim + 1) / 2 * WorldAccess.ChunkBlockZDim;
        MinPos = new Vector2i(-w, -h);
        MaxPos = new Vector2i(w, h);
        data = new T[2 * w, 2 * h];
    }

    public T this[int _x, int _z]
    {
        get { return data[_x - MinPos.x, _z - MinPos.y]; }
        set { data[_x - MinPos.x, _z - MinPos.y] = value; }
    }
}
