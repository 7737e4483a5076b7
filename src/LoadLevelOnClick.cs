using UnityEngine;

/// <summary>
/// Example script showing how to switch levels when something gets clicked.
/// </summary>
[AddComponentMenu("NGUI/Examples/Load Level On Click")]
public class LoadLevelOnClick : MonoBehaviour
{
	public string levelName;

	/// <summary>
	/// An empty or null name does nothing, so an unset field never tries to load a level.
	/// </summary>
	protected void OnClick () { if (!string.IsNullOrEmpty(levelName)) Application.LoadLevel(levelName); }
}
