/// <summary>
/// Holds a step sound name; FromString builds a new instance on every call.
/// </summary>
public class StepSound
{
	public string name;
	
	public StepSound(string _name)
	{
		name = _name;
	}
	
	public static StepSound stone = new StepSound("stone");
	
	public static StepSound FromString(string _name)
	{
		return new StepSound(_name);
	}
}
