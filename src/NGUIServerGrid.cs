/*
 * Lays out this object's children in a grid of fixed-size cells, in child order, going right then
 * down or down then right. A call to Reposition before Start has run only sets repositionNow, and
 * Start or the next Update does the actual layout. After the children are moved, any draggable
 * panel on the same object updates its scrollbars.
 */
using System.Collections.Generic;
using UnityEngine;

public class NGUIServerGrid : MonoBehaviour
{
	protected void Start ()
	{
		this.mStarted = true;
		this.Reposition ();
	}

	protected void Update ()
	{
		if (this.repositionNow) {
			this.repositionNow = false;
			this.Reposition ();
		}
	}

	public void Reposition ()
	{
		if (!this.mStarted) {
			this.repositionNow = true;
			return;
		}
		List<Transform> list = new List<Transform> ();
		Transform transform = base.transform;
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild (i);
			// When hideInactive is set, inactive children are left out of the list, so they take
			// no cell and leave no gap.
			if (child && (!this.hideInactive || NGUITools.GetActive (child.gameObject) == true)) {
				list.Add (child);
			}
		}
		// num counts cells along the current line and num2 counts lines, for example with
		// maxPerLine 3 and Horizontal, the fourth child gets num 0, num2 1 and lands at (0,
		// -cellHeight).
		int num = 0;
		int num2 = 0;
		int j = 0;
		int count = list.Count;
		while (j < count) {
			Transform transform2 = list [j].transform;
			if (NGUITools.GetActive (transform2.gameObject) || !this.hideInactive) {
				float z = transform2.localPosition.z;
				// Rows grow downward through negative y, and each child's own z is kept.
				transform2.localPosition = ((this.arrangement != NGUIServerGrid.Arrangement.Horizontal) ? new Vector3 (this.cellWidth * (float)num2, -this.cellHeight * (float)num, z) : new Vector3 (this.cellWidth * (float)num, -this.cellHeight * (float)num2, z));
				// A maxPerLine of zero or less never wraps, so all children fall on a single line.
				if (++num >= this.maxPerLine && this.maxPerLine > 0) {
					num = 0;
					num2++;
				}
			}
			j++;
		}
		UIDraggablePanel uidraggablePanel = base.GetComponent<UIDraggablePanel> ();
		if (uidraggablePanel != null) {
			uidraggablePanel.UpdateScrollbars (true);
		}
	}

	public NGUIServerGrid.Arrangement arrangement;

	public float cellWidth = 200f;

	public float cellHeight = 200f;

	public int maxPerLine;

	public bool hideInactive = true;

	/// <summary>
	/// Setting this from outside asks for a layout on the next Update.
	/// </summary>
	public bool repositionNow;

	private bool mStarted;

	public enum Arrangement
	{
		Horizontal,
		Vertical
	}
}
