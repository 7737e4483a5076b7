/*
 * A text window that shows the license resource; pressing Ok opens the title menu.
 */
using UnityEngine;

public class LicenseWindow : TextFileWindow
{
	public static string ClassName = typeof(LicenseWindow).Name;

	protected override void loadTextFile()
	{
		// Runs from the base constructor, before this class's own constructor body.
		textAsset = Resources.Load("Texts/license") as TextAsset;
	}

	protected override void onOkClicked()
	{
		WindowManager.Open(EnumNGUIWindow.TitleMenu.ToString(), true);
	}
}
