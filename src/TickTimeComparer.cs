using System.Collections;

/// <summary>
/// Orders scheduled ticks by due time; ticks due together are ordered by position and block id,
/// so no two different ticks compare equal.
/// </summary>
public class TickTimeComparer : IComparer
{
	public int Compare(object _a, object _b)
	{
		ScheduledBlockTick a = (ScheduledBlockTick)_a;
		ScheduledBlockTick b = (ScheduledBlockTick)_b;
		int result = a.scheduledTime.CompareTo(b.scheduledTime);
		if (result == 0)
		{
			result = a.position.x.CompareTo(b.position.x);
		}
		if (result == 0)
		{
			result = a.position.y.CompareTo(b.position.y);
		}
		if (result == 0)
		{
			result = a.position.z.CompareTo(b.position.z);
		}
		return (result != 0) ? result : a.blockId.CompareTo(b.blockId);
	}
}
