/// <summary>
/// A HUD element's blink, on and off in turn, each phase lasting the given seconds.
/// </summary>
public class GUIBlinker
{
	private float interval;

	public GUIBlinker(float _interval)
	{
		interval = _interval;
	}
}
