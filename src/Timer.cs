using System;

/// <summary>
/// A named stopwatch that runs from its creation until it is disposed, for timing a block of code
/// with using.
/// </summary>
public class Timer : MicroStopwatch, IDisposable
{
	public string Name;

	public Timer(string _name) : base(true)
	{
		Name = _name;
	}

	public void Dispose()
	{
		Stop();
	}
}
