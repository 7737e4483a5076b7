/*
 * On click, opens the configured url through Application.OpenURL.
 */
using UnityEngine;

public class NGuiButtonWWW : MonoBehaviour
{
	public string url;

	protected void OnClick()
	{
		Application.OpenURL(url);
	}
}
