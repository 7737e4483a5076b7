// Stand-in for NGUI's example DragDropItem: the object being dragged names the prefab a surface creates on drop.
using UnityEngine;

public class DragDropItem : MonoBehaviour
{
    public GameObject prefab;
}
