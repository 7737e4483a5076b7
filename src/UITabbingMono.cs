/*
 * Lets Tab move NGUI selection along a chain of inputs, each pointing at the next.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class UITabbingMono : MonoBehaviour
{
    public bool startsSelected = false;
    public UITabbingMono nextInput;

    protected void Start()
    {
        // Takes the initial focus only when no active object is already selected.
        if (startsSelected && ((UICamera.selectedObject == null) || !NGUITools.GetActive(UICamera.selectedObject)))
        {
            UICamera.selectedObject = base.gameObject;
        }
    }

    protected void OnKey(KeyCode key)
    {
        // Acts only while enabled and active, and only on Tab with a next input set.
        if (enabled && NGUITools.GetActive(base.gameObject) && ((nextInput != null) && (key == KeyCode.Tab)))
        {
            UICamera.selectedObject = nextInput.gameObject;
        }
    }
}
