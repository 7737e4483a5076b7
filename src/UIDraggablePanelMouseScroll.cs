/*
 * Passes each OnScroll delta to the panel's Scroll receiver, requiring one to exist.
 */
using UnityEngine;

public class UIDraggablePanelMouseScroll : MonoBehaviour 
{
	public GameObject draggablePanel;

	protected void OnScroll (float delta)
	{
		draggablePanel.SendMessage("Scroll", delta, SendMessageOptions.RequireReceiver);
	}
}
