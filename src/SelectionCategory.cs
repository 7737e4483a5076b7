/// <summary>
/// A named group of selection boxes and the owner that answers for them.
/// </summary>
public class SelectionCategory
{
	public string name;
	public ISelectionBoxCallback callback;

	public SelectionCategory(string _name, ISelectionBoxCallback _callback)
	{
		this.name = _name;
		this.callback = _callback;
	}
}
