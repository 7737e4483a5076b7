/*
 * Drops any dragged item into the world when the press argument is false.
 */
using UnityEngine;


public class NGuiDropDraggedItemInWorld : MonoBehaviour
{
	protected void OnPress(bool _bReleased)
	{
		if (!_bReleased && NGuiDragAndDropItemRoot.item != null)
		{
			NGuiDragAndDropItemRoot.item.DropInWorld();
		}
	}
}
