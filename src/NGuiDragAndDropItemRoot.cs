/*
 * Holds the shared drag state for inventory items and, each frame, moves the dragged item to the
 * mouse position, converted from screen pixels to UI units.
 */
using UnityEngine;

public class NGuiDragAndDropItemRoot : MonoBehaviour
{
    public Transform UIRootTransform;
    public static Transform root;
    public static NGuiDragAndDropItem item;
    public static UIRoot uiRoot;
    private static float pixelSizeAdjustment = 0;
    private static int height = 0;

	protected void Awake()
	{
        root = transform;
        uiRoot = UIRootTransform.GetComponent<UIRoot>();
	}

    /// <summary>
    /// Caches pixelSizeAdjustment and reads it again when the cache is 0 or the screen height has
    /// changed.
    /// </summary>
    public static float GetPixelRatioFactor(UIRoot _uiRoot)
    {
        if (pixelSizeAdjustment == 0 || Screen.height != height)
        {  
            pixelSizeAdjustment = _uiRoot.pixelSizeAdjustment;
            height = Screen.height;
        }
        return pixelSizeAdjustment;
    }

    protected void Update()
    {
        // follow mouse pointer
        if (item != null)
        {
            // Measures the pointer from the screen centre, 30 pixels lower, and places the item at
            // z -3.
            item.transform.localPosition = new Vector3((Input.mousePosition.x - Screen.width / 2) * GetPixelRatioFactor(uiRoot), (Input.mousePosition.y - Screen.height / 2 - 30f) * GetPixelRatioFactor(uiRoot), -3f);
        }
    }
}
