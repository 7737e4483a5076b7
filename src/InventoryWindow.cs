/// <summary>
/// The player's inventory: the bag's NGUI panel, registered under the bag's name.
/// </summary>
public class InventoryWindow : NGuiWindowPanel
{
	public static string ID = EnumNGUIWindow.Bag.ToString();

	public InventoryWindow() : base(EnumNGUIWindow.Bag)
	{
	}
}
