using UnityEngine;

/// <summary>
/// A list of texts in the immediate GUI, one row each, of which one can be selected (-1 for none).
/// OnListClicked tells once whether a row was clicked since it was last asked.
/// </summary>
public class GUICompList : GUIComp
{
	public const int RowHeight = 20;

	private string[] entries;

	private int selectedItemIndex = -1;

	private bool clicked;

	public GUICompList(Rect _rect, string[] _entries)
	{
		this.rect = _rect;
		this.entries = _entries;
	}

	public int SelectedItemIndex
	{
		get { return this.selectedItemIndex; }
		set { this.selectedItemIndex = (value >= 0 && value < this.entries.Length) ? value : -1; }
	}

	public override void OnGUI()
	{
		for (int i = 0; i < this.entries.Length; i++)
		{
			if (GUI.Button(new Rect(this.rect.x, this.rect.y + i * RowHeight, this.rect.width, RowHeight), this.rowText(i)))
				this.click(i);
		}
	}

	public override void OnGUILayout()
	{
		for (int i = 0; i < this.entries.Length; i++)
		{
			if (GUILayout.Button(this.rowText(i), GUILayout.Width(this.rect.width)))
				this.click(i);
		}
	}

	public bool OnListClicked()
	{
		bool b = this.clicked;
		this.clicked = false;
		return b;
	}

	public void SelectEntry(string _entry)
	{
		this.SelectedItemIndex = System.Array.IndexOf(this.entries, _entry);
	}

	private string rowText(int _i)
	{
		return (_i == this.selectedItemIndex) ? "> " + this.entries[_i] : this.entries[_i];
	}

	private void click(int _i)
	{
		this.selectedItemIndex = _i;
		this.clicked = true;
	}
}
