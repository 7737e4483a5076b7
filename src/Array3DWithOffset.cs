/// <summary>
/// A 3D array indexed from -addX/-addY/-addZ, so (0,0,0) is its centre.
/// </summary>
public class Array3DWithOffset<T>
{
    protected T[,,] data;
    protected int addX;
    protected int addY;
    protected int addZ;

    public Array3DWithOffset(int _dimX, int _dimY, int _dimZ)
    {
        data = new T[_dimX, _dimY, _dimZ];
        addX = _dimX / 2;
        addY = _dimY / 2;
        addZ = _dimZ / 2;
    }

    public virtual T this[int _x, int _y, int _z]
    {
        get { return data[_x + addX, _y + addY, _z + addZ]; }
        set { data[_x + addX, _y + addY, _z + addZ] = value; }
    }
}
