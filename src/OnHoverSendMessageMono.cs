/*
 * Forwards hover-enter events to MessageTarget's OnHover; hover-exit events are not forwarded.
 */
using UnityEngine;

public class OnHoverSendMessageMono : MonoBehaviour
{
	public GameObject MessageTarget;

	protected void OnHover(bool isOver)
	{
		if (isOver)
		{
			this.MessageTarget.SendMessage("OnHover", isOver, SendMessageOptions.DontRequireReceiver);
		}
	}
}
