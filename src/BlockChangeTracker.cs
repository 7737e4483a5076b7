using System.Collections.Generic;

/// <summary>
/// The block changes the physics was told of: the latest value per position, a removed block as
/// air, the oldest position dropped beyond cMaxChanges.
/// </summary>
public class BlockChangeTracker
{
	private const int cMaxChanges = 1000;

	private WorldAccess world;
	private Dictionary<Vector3i, BlockValue> changes = new Dictionary<Vector3i, BlockValue>();
	private Queue<Vector3i> order = new Queue<Vector3i>();

	public BlockChangeTracker(WorldAccess _world)
	{
		world = _world;
	}

	/// <summary>
	/// The block at the position was removed.
	/// </summary>
	public void RecordRemoval(Vector3i _pos)
	{
		RecordChange(_pos, BlockValue.Air);
	}

	/// <summary>
	/// The block at the position became _blockValue.
	/// </summary>
	public void RecordChange(Vector3i _pos, BlockValue _blockValue)
	{
		lock (changes)
		{
			if (!changes.ContainsKey(_pos))
			{
				order.Enqueue(_pos);
				if (order.Count > cMaxChanges)
					changes.Remove(order.Dequeue());
			}
			changes[_pos] = _blockValue;
		}
	}
}
