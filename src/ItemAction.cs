/// <summary>
/// What an item does when it is used: its reach, the seconds between two uses, and the action.
/// </summary>
public abstract class ItemAction
{
	public float Range = 2f;

	public float Delay = 1f;

	public abstract void ExecuteAction(ItemActionData _actionData, bool _bReleased);
}
