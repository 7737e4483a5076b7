/// <summary>
/// A block update due at a world time. Two ticks are the same tick when position and block id
/// match, whatever their time.
/// </summary>
public class ScheduledBlockTick
{
	public Vector3i position;

	public int blockId;

	public ulong scheduledTime;

	public ScheduledBlockTick(Vector3i _position, int _blockId)
	{
		position = _position;
		blockId = _blockId;
	}

	public void SetScheduledTime(ulong _time)
	{
		scheduledTime = _time;
	}

	public override bool Equals(object _obj)
	{
		ScheduledBlockTick other = _obj as ScheduledBlockTick;
		return other != null && other.position.Equals(position) && other.blockId == blockId;
	}

	public override int GetHashCode()
	{
		return position.GetHashCode() * 31 + blockId;
	}
}
