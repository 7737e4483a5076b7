// Stand-in for NGUI's UIFont: a bitmap font; measures printed text with a fixed advance per glyph (half the line height).
using System.Text.RegularExpressions;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }

	public int size = 16;
	const float glyphAdvance = 0.5f;

	// Size in units of the line height, as NGUI returns it (the label's scale turns it into pixels). With encoding, [rrggbb] and [-] colour codes don't print.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		if (encoding) text = Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-)\]", "");
		int widest = 0;
		string[] lines = text.Split('\n');
		foreach (string line in lines) widest = Mathf.Max(widest, line.Length);
		return new Vector2(widest * glyphAdvance, lines.Length);
	}
}
