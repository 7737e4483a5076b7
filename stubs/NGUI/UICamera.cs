// Stand-in for NGUI's UICamera: the UI event state (touch id, selection, hover, last hit) and the events it sends; Click/Key/Notify let a host or test act as the player.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static int currentTouchID = -1;
	public static RaycastHit lastHit;
	public static GameObject hoveredObject;
	public static GameObject genericEventHandler;
	static GameObject mSel;

	// Selecting an object sends OnSelect(false) to the old one and OnSelect(true) to the new one.
	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value) return;
			GameObject old = mSel;
			mSel = value;
			Notify(old, "OnSelect", false);
			Notify(mSel, "OnSelect", true);
		}
	}

	public static bool IsHighlighted(GameObject go) { return go != null && hoveredObject == go; }

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (!go) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		if (genericEventHandler && genericEventHandler != go) genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// The UI's ray reaches an object that is active and whose collider, if it has one, is enabled.
	public static bool IsHittable(GameObject go)
	{
		if (!go || !go.activeInHierarchy) return false;
		Collider col = go.GetComponent<Collider>();
		return col == null || col.enabled;
	}

	// A click as NGUI sends it for the given button (-1 left, -2 right, -3 middle): hover, press (which selects), release, click. False when the ray can't reach it.
	public static bool Click(GameObject go, int touchId = -1)
	{
		if (!IsHittable(go)) return false;
		currentTouchID = touchId;
		if (hoveredObject != go) { Notify(hoveredObject, "OnHover", false); hoveredObject = go; Notify(go, "OnHover", true); }
		Notify(go, "OnPress", true);
		selectedObject = go;
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		return true;
	}

	// A key press goes to the selected object (e.g. Tab between fields).
	public static void Key(KeyCode key) { Notify(mSel, "OnKey", key); }
}
