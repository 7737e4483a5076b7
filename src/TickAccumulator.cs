/*
 * Turns elapsed level time into a count of fixed-rate ticks. Each Advance call measures the time
 * since the previous call and scales it by a smoothed speed factor, Time.timeScale and the tick
 * rate. The running pending amount is then split into WholeTicks, which are added to TotalTicks,
 * and a fractional remainder carried to the next call.
 */
using UnityEngine;

public class TickAccumulator
{
	private float ticksPerSecond;
	private double lastTime;
	public int WholeTicks;
	public float FractionalTicks;
	private float timeScale;
	public float PendingTicks;
	private long lastMillis;
	private long lastCalibrationTime;
	private long accumulatedMillis;
	private double speedFactor;
	public ulong TotalTicks;
	private float startTime;

	public TickAccumulator(float _t)
	{
		timeScale = Time.timeScale;
		PendingTicks = 0f;
		speedFactor = 1.0;
		ticksPerSecond = _t;
		startTime = Time.timeSinceLevelLoad;
		lastMillis = GetMillis();
		lastCalibrationTime = GetMicros() / 1000;
	}

	private long GetMillis()
	{
		return (long)((Time.timeSinceLevelLoad - startTime) * 1000f);
	}

	private long GetMicros()
	{
		return (long)((Time.timeSinceLevelLoad - startTime) * 1000000f);
	}

	public void Advance()
	{
		timeScale = Time.timeScale;
		long num = GetMillis();
		long num2 = num - lastMillis;
		long num3 = GetMicros() / 1000;
		double num4 = (double)num3 / 1000.0;
		// A gap over one second, or time going backward, resets the reference point, so that step
		// yields no ticks and is kept out of calibration.
		if (num2 > 1000)
		{
			lastTime = num4;
		}
		else if (num2 < 0)
		{
			lastTime = num4;
		}
		else
		{
			accumulatedMillis += num2;
			if (accumulatedMillis > 1000)
			{
				long num5 = num3 - lastCalibrationTime;
				// Both sides are in milliseconds: num3 is the micros value / 1000, divided by 1000
				// gives seconds.
				double num6 = (double)accumulatedMillis / (double)num5;
				// The factor moves 20% toward the measured ratio, so 1.0 against a ratio of 0.9
				// becomes 0.98.
				speedFactor += (num6 - speedFactor) * 0.2;
				lastCalibrationTime = num3;
				accumulatedMillis = 0L;
			}
			if (accumulatedMillis < 0)
			{
				lastCalibrationTime = num3;
			}
		}
		lastMillis = num;
		double num7 = (num4 - lastTime) * speedFactor;
		lastTime = num4;
		if (num7 < 0.0)
		{
			num7 = 0.0;
		}
		// At most one second counts per call; at 20 ticks per second and timeScale 1, a 0.05 s
		// step adds 1.0 pending.
		if (num7 > 1.0)
		{
			num7 = 1.0;
		}
		PendingTicks += (float)(num7 * timeScale * ticksPerSecond);
		WholeTicks = (int)PendingTicks;
		PendingTicks -= WholeTicks;
		// The cap applies after the remainder is taken, so ticks above ten in one call are not
		// carried forward.
		if (WholeTicks > 10)
		{
			WholeTicks = 10;
		}
		TotalTicks += (ulong)WholeTicks;
		FractionalTicks = PendingTicks;
	}
}
