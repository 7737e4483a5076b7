using UnityEngine;

/// <summary>
/// Sits on each row of an NGuiList and tells the list when the row is clicked.
/// </summary>
public class NGuiListEventReceiver : MonoBehaviour
{
	public NGuiList parentList;
	public int itemIdx;
	public string text;

	protected void OnClick()
	{
		if (this.parentList != null)
			this.parentList.InternalOnClicked(this.itemIdx, this.text);
	}
}
