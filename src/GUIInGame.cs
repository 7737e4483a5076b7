using UnityEngine;

/// <summary>
/// The in-game head-up display's switch: the HUD key (F1) hides or shows it.
/// </summary>
public class GUIInGame : MonoBehaviour
{
	private bool bHUDEnabled = true;

	public bool IsHUDEnabled()
	{
		return bHUDEnabled;
	}

	protected void Update()
	{
		if (Input.GetKeyDown(KeyCode.F1))
		{
			bHUDEnabled = !bHUDEnabled;
		}
	}
}
