using UnityEngine;

// Handles a generic button click passing the on click event on to the INGuiButtonOnClick interface.
public class NGuiButtonOnClickHandler : MonoBehaviour
{
	public INGuiButtonOnClick OnClickDelegate;

	/// <summary>
	/// NGUI calls this on click. With no delegate set, the click does nothing.
	/// </summary>
	protected void OnClick()
	{
		if (OnClickDelegate != null)
			OnClickDelegate.NGuiButtonOnClick(transform);
	}
}
