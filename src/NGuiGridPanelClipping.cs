/*
 * Unity component holding a public ContentHeight; its Awake does nothing.
 */
using UnityEngine;

public class NGuiGridPanelClipping : MonoBehaviour
{
	public float ContentHeight;

	protected void Awake()
	{
	}
}
