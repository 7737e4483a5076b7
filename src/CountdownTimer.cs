/// <summary>
/// Countdown on a stopwatch: HasPassed turns true once elapsed milliseconds strictly exceed the
/// given seconds, truncated to whole milliseconds.
/// </summary>
public class CountdownTimer : MicroStopwatch
{
    private int countdownTime;

    public CountdownTimer(float _seconds)
    {
        this.countdownTime = (int) (_seconds * 1000f);
    }

    public bool HasPassed()
    {
        return (base.ElapsedMilliseconds > this.countdownTime);
    }
}
