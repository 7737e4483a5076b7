/// <summary>
/// The owner of a selection category answers whether its boxes allow an action.
/// </summary>
public interface ISelectionBoxCallback
{
	bool OnSelectionBoxIsAvailable(string _category, EnumSelectionBoxAvailabilities _criteria);
}
