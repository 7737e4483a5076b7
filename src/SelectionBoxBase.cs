/*
 * Draws an abstract GUI window that lists the categories from SelectionBoxManager whose callback
 * reports them available for the kind returned by getProp. Subclasses supply the title text, that
 * availability kind and the drawing of each category row. ResizeToContent counts the same rows to
 * size the window.
 */
using UnityEngine;

public abstract class SelectionBoxBase : GUIWindow
{
	protected abstract string getTitleLine();

	protected abstract void showActionLine(SelectionCategory _cat);

	protected abstract EnumSelectionBoxAvailabilities getProp();

	public SelectionBoxBase(string _id) : base(_id, 0, 0, true)
	{
	}

	public override void ResizeToContent()
	{
		int num = 0;
		foreach (SelectionCategory selectionCategory in SelectionBoxManager.Instance.GetCategories().Values)
		{
			if (selectionCategory.callback != null && selectionCategory.callback.OnSelectionBoxIsAvailable(selectionCategory.name, this.getProp()))
			{
				num++;
			}
		}
		// The width is 240 and the height is 50 plus 30 per available row, so 3 rows give 240 by
		// 140.
		base.MinWindowSize(240f, (float)(50 + num * 30));
	}

	public override void DrawContent(bool _inputActive)
	{
		base.DrawContent(_inputActive);
		GUILayout.BeginVertical(new GUILayoutOption[0]);
		GUILayout.Space(10f);
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Space(10f);
		GUILayout.Label(new GUIContent(this.getTitleLine()), new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.Space(10f);
		// Uses the same filter as ResizeToContent, so the drawn rows match the counted height.
		foreach (SelectionCategory selectionCategory in SelectionBoxManager.Instance.GetCategories().Values)
		{
			// Rows are filtered by the availability that getProp returns.
			if (selectionCategory.callback != null && selectionCategory.callback.OnSelectionBoxIsAvailable(selectionCategory.name, this.getProp()))
			{
				GUILayout.BeginHorizontal(new GUILayoutOption[0]);
				// Rows are indented 20 pixels, twice the title's indent.
				GUILayout.Space(20f);
				this.showActionLine(selectionCategory);
				GUILayout.EndHorizontal();
			}
		}
		GUILayout.EndVertical();
	}
}
