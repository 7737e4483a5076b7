/// <summary>
/// Integer 2D coordinate used as a recipe ingredient key and a grid position. Equality compares
/// both components, and the hash mixes them with two fixed multipliers, so equal values hash alike
/// and can key a Dictionary. Subtraction works component-wise, e.g. (3,1) - (1,2) = (2,-1).
/// </summary>
public struct Vector2i
{
	public static Vector2i zero = new Vector2i(0, 0);

	private int _x;
	public int x
	{
		get { return _x; }
		set { _x = value;}
	}

	private int _y;
	public int y
	{
		get { return _y; }
		set { _y = value;}
	}

	public Vector2i (int x, int y)
	{
		this._x = x;
		this._y = y;
	}

	public override bool Equals (object obj)
	{
		Vector2i other = (Vector2i)obj;
		return other.x == this._x && other.y == this._y;
	}

	public override int GetHashCode ()
	{
		return _x * 8976890 + _y * 981131;
	}

	public override string ToString()
	{
		return string.Format("{0}, {1}", _x, _y);
	}

	//	operators
	public static bool operator == (Vector2i one, Vector2i other)
	{
		return one.x == other.x && one.y == other.y;
	}

	public static bool operator != (Vector2i one, Vector2i other)
	{
		return !(one == other);
	}

	public static Vector2i operator - (Vector2i one, Vector2i other)
	{
		return new Vector2i(one.x - other.x, one.y - other.y);
	}
}
