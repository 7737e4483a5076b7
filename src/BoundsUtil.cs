using System.IO;
using UnityEngine;

/// <summary>
/// Builds, grows and stores axis-aligned boxes given by their corners.
/// </summary>
public class BoundsUtil
{
    public static Bounds FromMinMax(float _minX, float _minY, float _minZ, float _maxX, float _maxY, float _maxZ)
    {
        Bounds bounds = new Bounds();
        bounds.SetMinMax(new Vector3(_minX, _minY, _minZ), new Vector3(_maxX, _maxY, _maxZ));
        return bounds;
    }

    public static Bounds BoundsForMinMax(float _minX, float _minY, float _minZ, float _maxX, float _maxY, float _maxZ)
    {
        return FromMinMax(_minX, _minY, _minZ, _maxX, _maxY, _maxZ);
    }

    public static Bounds CreateBounds(float _minX, float _minY, float _minZ, float _maxX, float _maxY, float _maxZ)
    {
        return FromMinMax(_minX, _minY, _minZ, _maxX, _maxY, _maxZ);
    }

    /// <summary>
    /// Grows every side by the amount on its axis, so a search box reaches that far around.
    /// </summary>
    public static Bounds Expand(Bounds _bounds, float _x, float _y, float _z)
    {
        Vector3 amount = new Vector3(_x, _y, _z);
        _bounds.SetMinMax(_bounds.min - amount, _bounds.max + amount);
        return _bounds;
    }

    public static void WriteBounds(BinaryWriter _bw, Bounds _bounds)
    {
        Vector3 min = _bounds.min;
        Vector3 max = _bounds.max;
        _bw.Write(min.x);
        _bw.Write(min.y);
        _bw.Write(min.z);
        _bw.Write(max.x);
        _bw.Write(max.y);
        _bw.Write(max.z);
    }

    public static Bounds ReadBounds(BinaryReader _br)
    {
        return FromMinMax(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle());
    }
}
