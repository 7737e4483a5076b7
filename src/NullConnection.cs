/// <summary>
/// A NetConnection with client id 0 and channel 0 that adds no behavior of its own.
/// </summary>
public class NullConnection : NetConnection
{
	public NullConnection()
		: base(0, 0, true)
	{
	}
}
