/// <summary>
/// The options reached from inside a game: the options hub's NGUI panel.
/// </summary>
public class OptionsWindow : NGuiWindowPanel
{
	public static string ID = EnumNGUIWindow.OptionsSelect.ToString();

	public OptionsWindow() : base(EnumNGUIWindow.OptionsSelect, true)
	{
	}
}
