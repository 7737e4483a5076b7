/*
 * Forwards an input event to the grandparent object, passing the attached UIInput's current text
 * rather than the received argument.
 */
using UnityEngine;

public class GameOptionRecursiveInputMono : MonoBehaviour
{
	protected void OnInput(string text)
	{
		base.transform.parent.parent.gameObject.SendMessage("OnInput", base.GetComponent<UIInput>().text, SendMessageOptions.RequireReceiver);
	}
}
