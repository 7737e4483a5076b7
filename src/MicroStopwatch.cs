/*
 * Extends Stopwatch to report elapsed time in whole microseconds. Construction fails unless the
 * high-resolution counter exists, and the parameterless constructor starts timing at once.
 */
using System;
using System.Diagnostics;

public class MicroStopwatch : Stopwatch
{
	public long ElapsedMicroseconds
	{
		get
		{
			// With a Frequency of 10,000,000, each tick is 0.1 µs, so 25 ticks gives 2.5 and the
			// cast truncates it to 2.
			return (long)(ElapsedTicks*m_microSecPerTick);
		}
	}

	public MicroStopwatch() : this(true)
	{
	}

	public MicroStopwatch(bool _bStart)
	{
		if (!Stopwatch.IsHighResolution)
		{
			throw new Exception("On this system the high-resolution performance counter is not available");
		}

		if (_bStart)
		{
			Start();
		}
	}
	
	readonly double m_microSecPerTick = 1000000.0/Stopwatch.Frequency;

	public static MicroStopwatch StartNew()
	{
		MicroStopwatch ms = new MicroStopwatch();		
		ms.Start();
		return ms;
	}
	
	public void Restart()
	{
		Reset();
		Start();
	}
}
