using UnityEngine;

/// <summary>
/// Drag&Drop surface, picks up dragged items and parents them in the tree.
/// </summary>

[AddComponentMenu("NGUI/Examples/Drag and Drop Surface")]
public class DragDropSurface : MonoBehaviour
{
	/// <summary>
	/// Should the placed object be rotated in accordance to the surface normal?
	/// </summary>

	public bool rotatePlacedObject = false;

	/// <summary>
	/// Drop the dragged object on top of this surface.
	/// </summary>

	protected void OnDrop (GameObject go)
	{
		DragDropItem item = go.GetComponent<DragDropItem>();

		if (item != null)
		{
			GameObject myGO = NGUITools.AddChild(gameObject, item.prefab);
			Transform t = myGO.transform;
			// Uses the last UICamera raycast hit, so it relies on the drop having come from that
			// raycast.
			t.position = UICamera.lastHit.point;
			// LookRotation points the object's forward axis along the hit normal, and the extra 90
			// degrees about X turns its up axis onto the normal.
			if (rotatePlacedObject) t.rotation = Quaternion.LookRotation(UICamera.lastHit.normal) * Quaternion.Euler(90f, 0f, 0f);
			// The dragged item is destroyed only after its prefab has been spawned.
			Destroy(go);
		}
	}
}
