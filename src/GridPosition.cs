/// <summary>
/// Integer cell coordinate with value equality: the Vector3 constructor floors each axis, Equals
/// matches only another GridPosition with the same X, Y and Z, and == and != defer to the left
/// operand's Equals. The hash scales X and Y, so (1,2,3) gives 8976890 + 1962262 + 3 = 10939155.
/// </summary>
public class GridPosition {
    public int X;
    public int Y;
    public int Z;

    public GridPosition(int _x, int _y, int _z) {
        X = _x;
        Y = _y;
        Z = _z;
    }

    /// <summary>
    /// Each axis goes through GameUtils.Fastfloor before storing.
    /// </summary>
    public GridPosition(UnityEngine.Vector3 _other)
        : this(GameUtils.Fastfloor(_other.x), GameUtils.Fastfloor(_other.y), GameUtils.Fastfloor(_other.z)) {
    }

    public override bool Equals(object _other) {
        if (_other is GridPosition) {
            GridPosition p = (GridPosition)_other;
            return p.X == this.X && p.Y == this.Y && p.Z == this.Z;
        }
        return false;
    }

    public override int GetHashCode() {
        return this.X * 8976890 + this.Y * 981131 + this.Z;
    }

    public static bool operator ==(GridPosition one, GridPosition other) {
        return one.Equals(other);
    }

    public static bool operator !=(GridPosition one, GridPosition other) {
        return !(one == other);
    }

}
