/*
 * A resizable 600 by 450 window that shows a text asset in a scroll view with an Ok button.
 * Subclasses supply the asset in loadTextFile, which the constructor calls, and decide what Ok
 * does.
 */
using UnityEngine;

public abstract class TextFileWindow : GUIWindow
{
	protected TextAsset textAsset;

	protected Vector2 scrollPosition;

	protected abstract void loadTextFile();

	protected abstract void onOkClicked();

	public TextFileWindow() : base(typeof(TextFileWindow).Name, 600, 450, _resizable: true)
	{
		loadTextFile();
	}

	protected virtual void onGUIOtherButton()
	{
	}

	public override void DrawContent(bool _inputActive)
	{
		base.DrawContent(_inputActive);
		// Changes the current skin's textArea style itself, not a copy.
		GUI.skin.textArea.wordWrap = false;
		GUI.skin.textArea.fontSize = 10;
		GUILayout.Space(20f);
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Space(20f);
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(560f), GUILayout.Height(370f));
		GUILayout.Label(textAsset.text, GUILayout.ExpandHeight(expand: true));
		GUILayout.EndScrollView();
		GUILayout.EndHorizontal();
		GUILayout.Space(10f);
		GUILayout.BeginHorizontal();
		GUILayout.Space(20f);
		if (GUILayoutButton("Ok"))
		{
			// The window is closed before the subclass's action runs.
			WindowManager.Close(this);
			onOkClicked();
		}
		GUILayout.Space(10f);
		// Lets subclasses add buttons in the same row.
		onGUIOtherButton();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}
}
