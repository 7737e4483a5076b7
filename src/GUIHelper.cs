using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Immediate-mode drawing helpers: lines and filled squares in a colour, from one-pixel textures.
/// </summary>
public class GUIHelper
{
	private static Dictionary<Color, Texture2D> colorTextures = new Dictionary<Color, Texture2D>();

	public static Texture2D GetColorTexture(Color _color)
	{
		Texture2D tex;
		if (!colorTextures.TryGetValue(_color, out tex))
		{
			tex = new Texture2D(1, 1);
			tex.SetPixel(0, 0, _color);
			tex.Apply();
			colorTextures[_color] = tex;
		}
		return tex;
	}

	/// <summary>
	/// A one-pixel line: one rectangle when it runs along an axis, else a pixel for each step.
	/// </summary>
	public static void DrawLine(Vector2 _from, Vector2 _to, Color _color)
	{
		Texture2D tex = GetColorTexture(_color);
		Vector2 d = _to - _from;
		if (d.x == 0f || d.y == 0f)
		{
			GUI.DrawTexture(new Rect(Mathf.Min(_from.x, _to.x), Mathf.Min(_from.y, _to.y), Mathf.Abs(d.x) + 1f, Mathf.Abs(d.y) + 1f), tex);
			return;
		}
		int steps = (int)Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y));
		for (int i = 0; i <= steps; i++)
		{
			Vector2 p = _from + d * ((float)i / (float)steps);
			GUI.DrawTexture(new Rect(p.x, p.y, 1f, 1f), tex);
		}
	}
}
