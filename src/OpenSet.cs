/// <summary>
/// The path search's open nodes as a binary heap on FCost; each node keeps its heap slot in
/// Index (-1 when it is not in the set).
/// </summary>
public class OpenSet
{
	private PathNode[] heap = new PathNode[1024];

	private int count;

	public PathNode Add(PathNode _node)
	{
		if (count == heap.Length)
		{
			System.Array.Resize(ref heap, count * 2);
		}
		heap[count] = _node;
		_node.Index = count;
		siftUp(count++);
		return _node;
	}

	public void Clear()
	{
		for (int i = 0; i < count; i++)
		{
			heap[i].Index = -1;
			heap[i] = null;
		}
		count = 0;
	}

	/// <summary>
	/// Takes out the node with the lowest FCost.
	/// </summary>
	public PathNode Dequeue()
	{
		PathNode first = heap[0];
		heap[0] = heap[--count];
		heap[0].Index = 0;
		heap[count] = null;
		if (count > 0)
		{
			siftDown(0);
		}
		first.Index = -1;
		return first;
	}

	/// <summary>
	/// A node already in the set gets a new cost and moves to its place.
	/// </summary>
	public void ChangeDistance(PathNode _node, float _fCost)
	{
		float old = _node.FCost;
		_node.FCost = _fCost;
		if (_fCost < old)
		{
			siftUp(_node.Index);
		}
		else
		{
			siftDown(_node.Index);
		}
	}

	public bool IsEmpty()
	{
		return count == 0;
	}

	private void siftUp(int _i)
	{
		PathNode node = heap[_i];
		while (_i > 0)
		{
			int parent = (_i - 1) >> 1;
			if (node.FCost >= heap[parent].FCost)
			{
				break;
			}
			heap[_i] = heap[parent];
			heap[_i].Index = _i;
			_i = parent;
		}
		heap[_i] = node;
		node.Index = _i;
	}

	private void siftDown(int _i)
	{
		PathNode node = heap[_i];
		while (true)
		{
			int child = _i * 2 + 1;
			if (child >= count)
			{
				break;
			}
			if (child + 1 < count && heap[child + 1].FCost < heap[child].FCost)
			{
				child++;
			}
			if (heap[child].FCost >= node.FCost)
			{
				break;
			}
			heap[_i] = heap[child];
			heap[_i].Index = _i;
			_i = child;
		}
		heap[_i] = node;
		node.Index = _i;
	}
}
