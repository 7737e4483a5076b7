/*
 * A page button that steps the first NGuiInvGrid found among its siblings by PageAdd pages, for
 * example -1 or +1.
 */
using UnityEngine;

public class NGuiInvGridPageButton : MonoBehaviour
{
	public int PageAdd;

	private NGuiInvGrid invGrid;

	protected void Awake()
	{
		for (int i = 0; i < base.transform.parent.childCount; i++)
		{
			Transform child = base.transform.parent.GetChild(i);
			invGrid = child.GetComponent<NGuiInvGrid>();
			// If no sibling has a grid, invGrid ends up null and clicks do nothing.
			if (invGrid != null)
			{
				break;
			}
		}
	}

	protected void OnClick()
	{
		if (invGrid)
		{
			invGrid.SetPage(invGrid.GetPage() + PageAdd);
		}
	}
}
