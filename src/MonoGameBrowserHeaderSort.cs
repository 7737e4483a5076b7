/*
 * Clicking a column header sets the list controller's SortColumn to this header's configured
 * column.
 */
using UnityEngine;

public class MonoGameBrowserHeaderSort : MonoBehaviour
{
	public MonoGameBrowserServerList serverListController;

	public MonoGameBrowserServerList.ServerRowColumns columnName;

	protected void OnClick()
	{
		this.serverListController.SortColumn = this.columnName;
	}
}
