using UnityEngine;

/// <summary>
/// One entry of an NGuiList: its text and colour, the label that shows it once the list is built,
/// and what the list's owner keeps with it.
/// </summary>
public class NGuiListItem
{
	public string text;
	public Color color;
	public UILabel uiLabel;
	public object userData;

	public NGuiListItem(string _text, Color _color)
	{
		this.text = _text;
		this.color = _color;
	}

	/// <summary>White entries of the given texts.</summary>
	public static NGuiListItem[] ToArray(string[] _texts)
	{
		NGuiListItem[] items = new NGuiListItem[_texts.Length];
		for (int i = 0; i < _texts.Length; i++)
			items[i] = new NGuiListItem(_texts[i], Color.white);
		return items;
	}
}
