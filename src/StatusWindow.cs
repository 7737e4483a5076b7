/*
 * Creates a GUI window named after its type at 480 by 70. Its ResizeToContent defers to the base,
 * and DrawContent adds only spacing inside empty layout groups after the base content.
 */
using UnityEngine;

public class StatusWindow : GUIWindow
{
	public StatusWindow(GameManager _gameManager) : base(WindowName, 480, 70, true)
	{
	}

	/// <summary>
	/// Static field initializers run before any instance constructor, so WindowName is set when the
	/// constructor passes it to the base.
	/// </summary>
	public static string WindowName = typeof(StatusWindow).Name;

	public override void ResizeToContent()
	{
		base.ResizeToContent();
	}

	public override void DrawContent(bool _inputActive)
	{
		base.DrawContent(_inputActive);
		GUILayout.BeginVertical(new GUILayoutOption[0]);
		GUILayout.Space(10f);
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Space(10f);
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}
}
