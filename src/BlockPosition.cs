/*
 * Wraps an integer block coordinate with value equality, a hash and distance helpers.
 */
using System;

// Custom vector3
public class BlockPosition
{
    public Vector3i Position;

    public BlockPosition(int _x, int _y, int _z)
    {
        Position = new Vector3i(_x, _y, _z);
    }

    public BlockPosition(BlockPosition _cc)
    {
        Position = _cc.Position;
    }

    public override bool Equals(object _obj)
    {
        if (!(_obj is BlockPosition))
        {
            return false;
        }

        return Position.Equals(((BlockPosition) _obj).Position);
    }

    public override int GetHashCode()
    {
        // For (1,0,2) this is (3 << 8) << 16 = 50331648; C# masks each shift count to five bits,
        // so y = 24 shifts by 0.
        return ((Position.x + Position.z) << (8 + Position.y)) << 16;
    }

    public double DistanceTo(int _x, int _y, int _z)
    {
        int num1 = Position.x - _x;
        int num2 = Position.y - _y;
        int num3 = Position.z - _z;
        return Math.Sqrt(num1 * num1 + num2 * num2 + num3 * num3);
    }

    /// <summary>
    /// Sums in integers and converts only the result to float.
    /// </summary>
    public float DistanceSquaredTo(int _x, int _y, int _z)
    {
        var num1 = Position.x - _x;
        var num2 = Position.y - _y;
        var num3 = Position.z - _z;
        return num1 * num1 + num2 * num2 + num3 * num3;
    }
}
