using UnityEngine;

/// <summary>
/// Draws the marks of a map in immediate mode.
/// </summary>
public class Minimap
{
	/// <summary>
	/// A mark of _size pixels each side centred on (_x, _y): the icon if given, else a square in the
	/// colour (a blinking mark turns _blinkColor every other half second); the text beside it.
	/// </summary>
	public static void DrawItem(int _x, int _y, Transform _transform, int _size, MinimapItemTyp _type, Texture2D _icon, string _text, GUIStyle _style, Color _color, bool _bBlink, Color _blinkColor)
	{
		if (_type == MinimapItemTyp.None)
		{
			return;
		}
		Color color = (_bBlink && (int)(Time.time * 2f) % 2 == 1) ? _blinkColor : _color;
		Rect rect = new Rect(_x - _size / 2, _y - _size / 2, _size, _size);
		GUI.DrawTexture(rect, (_icon != null) ? _icon : GUIHelper.GetColorTexture(color));
		if (_text != null)
		{
			GUI.Label(new Rect(rect.xMax + 2f, rect.y, 200f, 20f), _text, (_style != null) ? _style : GUIWindowManager.DefaultGUIStyle);
		}
	}
}
