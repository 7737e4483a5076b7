using UnityEngine;

/// <summary>
/// Very simple script that remembers the root transform used by drag &amp; drop.
/// Script goes on the root object -- just above the UI.
/// </summary>

[AddComponentMenu("NGUI/Examples/Drag and Drop Root")]
public class DragDropRoot : MonoBehaviour
{
	/// <summary>
	/// Static, so the last DragDropRoot to run Awake wins; it stays set after that object is
	/// destroyed.
	/// </summary>
	public static Transform root;

	protected void Awake () { root = transform; }
}
