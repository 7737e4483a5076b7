/*
 * An integer grid cell for path finding, with fields for costs, parent and child links, and search
 * flags. Equality uses the precomputed hash plus the coordinates, so two nodes are equal only when
 * they are the same cell.
 */
using UnityEngine;

public class PathNode
{
	public int X;

	public int Y;

	public int Z;

	public Vector3 Offset;

	private int hash;

	public int Index;

	public float GCost;

	public float HCost;

	public float FCost;

	public PathNode Parent;

	public bool IsClosed;

	public bool IsOnTop;

	public bool IsOpen;

	public float Weight;

	public PathNode Child;

	public PathNode(int _x, int _y, int _z)
	{
		Index = -1;
		IsClosed = false;
		IsOnTop = false;
		IsOpen = false;
		Weight = 0f;
		X = _x;
		Y = _y;
		Z = _z;
		hash = ComputeHash(_x, _y, _z);
		Offset = Vector3.zero;
	}

	public static int ComputeHash(int _x, int _y, int _z)
	{
		// Packs the low 8 bits of y, 15 bits of x, part of z and two sign flags into one int, so
		// (1, 2, 3) gives 2 + 256 + 50331648 = 50331906. Different cells can share a hash, which
		// is why Equals also compares coordinates.
		return (_y & 255) | ((_x & 32767) << 8) | ((_z & 32767) << 24) | (_x >= 0 ? 0 : int.MinValue) | (_z >= 0 ? 0 : 32768);
	}

	public float DistanceTo(PathNode _pp)
	{
		float dx = _pp.X - X;
		float dy = _pp.Y - Y;
		float dz = _pp.Z - Z;
		return Mathf.Sqrt(dx * dx + dy * dy + dz * dz);
	}

	public float DistanceXZTo(PathNode _pp)
	{
		float dx = _pp.X - X;
		float dz = _pp.Z - Z;
		return Mathf.Sqrt(dx * dx + dz * dz);
	}

	public override bool Equals(object _obj)
	{
		if (_obj is PathNode)
		{
			PathNode other = (PathNode)_obj;
			return hash == other.hash && X == other.X && Y == other.Y && Z == other.Z;
		}
		return false;
	}

	public override int GetHashCode()
	{
		return hash;
	}

	public bool HasIndex()
	{
		return Index >= 0;
	}

	public float SqrDistanceTo(int _x, int _y, int _z)
	{
		int dx = X - _x;
		int dy = Y - _y;
		int dz = Z - _z;
		return dx * dx + dy * dy + dz * dz;
	}

	public Vector3 GetWorldPosition(Entity entity)
	{
		// Centres the node under the entity's footprint: width 0.6 gives (int)1.6 * 0.5 = 0.5, and
		// width 1.2 gives 1.0.
		double x = X + (int)(entity.width + 1f) * 0.5;
		double y = Y;
		double z = Z + (int)(entity.depth + 1f) * 0.5;
		if (IsOnTop)
		{
			// Nodes marked IsOnTop sit one block higher.
			y++;
		}
		return new Vector3((float)x + Offset.x, (float)y + Offset.y, (float)z + Offset.z);
	}

	public string ToCoordinateString()
	{
		return string.Empty + X + ", " + Y + ", " + Z;
	}
}
