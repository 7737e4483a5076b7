/*
 * Three integer coordinates with component-wise arithmetic and value equality. The float and
 * Vector3 constructors floor each component, so (-0.5, 1.9, 2) becomes (-1, 1, 2) rather than
 * truncating toward zero. Both Equals overloads go through ==, which compares all three
 * components, so equality agrees with the hash for dictionary keys.
 */
using System;
using UnityEngine;

/// <summary>
/// Integer position of a block or chunk.
/// </summary>
public struct Vector3i : IEquatable<Vector3i>
{
    public static readonly Vector3i zero = new Vector3i(0, 0, 0);
    public static readonly Vector3i up = new Vector3i(0, 1, 0);
    public static readonly Vector3i down = new Vector3i(0, -1, 0);

    /// <summary>
    /// The six face neighbours.
    /// </summary>
    public static readonly Vector3i[] AllDirections = new Vector3i[] {
        new Vector3i(1, 0, 0), new Vector3i(-1, 0, 0), new Vector3i(0, 1, 0),
        new Vector3i(0, -1, 0), new Vector3i(0, 0, 1), new Vector3i(0, 0, -1)
    };

    /// <summary>
    /// One generator is shared by every caller, and AllDirectionsShuffled locks it because
    /// System.Random is not thread-safe.
    /// </summary>
    private static System.Random shuffleRand = new System.Random();

    /// <summary>
    /// The six face neighbours in a new random order on every access.
    /// </summary>
    public static Vector3i[] AllDirectionsShuffled
    {
        get
        {
            // Shuffles a clone so the shared AllDirections array keeps its order.
            Vector3i[] dirs = (Vector3i[])AllDirections.Clone();
            lock (shuffleRand)
            {
                // Fisher–Yates: each position from the end swaps with a random index in 0..i, so
                // all 720 orders are equally likely.
                for (int i = dirs.Length - 1; i > 0; i--)
                {
                    int j = shuffleRand.Next(i + 1);
                    Vector3i t = dirs[i];
                    dirs[i] = dirs[j];
                    dirs[j] = t;
                }
            }
            return dirs;
        }
    }

    public int x;
    public int y;
    public int z;

    public Vector3i(int _x, int _y, int _z)
    {
        x = _x;
        y = _y;
        z = _z;
    }

    /// <summary>
    /// Goes through Vector3, so the components are floored like the Vector3 constructor does.
    /// </summary>
    public Vector3i(float _x, float _y, float _z) : this(new Vector3(_x, _y, _z))
    {
    }

    public Vector3i(Vector3 _v)
    {
        x = (int)Math.Floor(_v.x);
        y = (int)Math.Floor(_v.y);
        z = (int)Math.Floor(_v.z);
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }

    public static Vector3i operator +(Vector3i a, Vector3i b)
    {
        return new Vector3i(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3i operator -(Vector3i a, Vector3i b)
    {
        return new Vector3i(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static Vector3i operator *(Vector3i a, int s)
    {
        return new Vector3i(a.x * s, a.y * s, a.z * s);
    }

    public static bool operator ==(Vector3i a, Vector3i b)
    {
        return a.x == b.x && a.y == b.y && a.z == b.z;
    }

    public static bool operator !=(Vector3i a, Vector3i b)
    {
        return !(a == b);
    }

    public bool Equals(Vector3i _other)
    {
        return this == _other;
    }

    public override bool Equals(object _obj)
    {
        return _obj is Vector3i && this == (Vector3i)_obj;
    }

    public override int GetHashCode()
    {
        return x * 8976890 + y * 981131 + z;
    }

    public override string ToString()
    {
        return string.Format("{0}, {1}, {2}", x, y, z);
    }
}
