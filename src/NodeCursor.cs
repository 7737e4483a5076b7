/*
 * Cursor over a PathNode array: index starts at 0 and MoveNext advances it. IsAtEnd compares index
 * with count, which starts as the array length but can be changed by SetCount; currentNode reads
 * the array with no check against count.
 */
using UnityEngine;

public class NodeCursor
{
	private PathNode[] nodes;

	private int index;

	private int count;

	public PathNode currentNode => nodes[index];

	public NodeCursor(PathNode[] _points)
	{
		nodes = _points;
		count = _points.Length;
	}

	public void MoveNext()
	{
		index++;
	}

	public bool IsAtEnd()
	{
		return index >= count;
	}

	public PathNode GetLastNode()
	{
		if (count > 0)
		{
			return nodes[count - 1];
		}
		return null;
	}

	public PathNode GetNodeAt(int _idx)
	{
		return nodes[_idx];
	}

	public int GetCount()
	{
		return count;
	}

	public void SetCount(int _length)
	{
		count = _length;
	}

	public int GetIndex()
	{
		return index;
	}

	public void SetIndex(int _idx)
	{
		index = _idx;
	}

	/// <summary>
	/// Compares only the X, Y and Z of the nodes, pairwise over the whole arrays; index and count
	/// are ignored.
	/// </summary>
	public override bool Equals(object _other)
	{
		if (!(_other is NodeCursor) || _other == null)
		{
			return false;
		}
		NodeCursor other = (NodeCursor)_other;
		if (other.nodes.Length != nodes.Length)
		{
			return false;
		}
		for (int i = 0; i < nodes.Length; i++)
		{
			if (nodes[i].X != other.nodes[i].X || nodes[i].Y != other.nodes[i].Y || nodes[i].Z != other.nodes[i].Z)
			{
				return false;
			}
		}
		return true;
	}

	public override int GetHashCode()
	{
		int hash = 0;
		if (nodes == null)
		{
			return 0;
		}
		PathNode[] array = nodes;
		foreach (PathNode node in array)
		{
			hash += node.GetHashCode();
		}
		return hash;
	}

	public bool MatchesLastNode(Vector3 _vec)
	{
		PathNode node = GetLastNode();
		if (node == null)
		{
			return false;
		}
		// Coordinates are truncated toward zero, so x 3.7 and z -0.5 match a node with X 3 and Z
		// 0; Y is not compared.
		return node.X == (int)_vec.x && node.Z == (int)_vec.z;
	}
}
