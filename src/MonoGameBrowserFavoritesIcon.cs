/*
 * Toggles a server row's favorite star. Awake finds the row controller two levels up. OnClick
 * flips IsFavorite on that row's server info and recolors the star, yellow for a favorite and gray
 * otherwise. It then sends RemoveFavorite or SaveServerAsFavorite up the hierarchy with the info.
 */
using UnityEngine;

public class MonoGameBrowserFavoritesIcon : MonoBehaviour
{
	public MonoGameBrowserServerRow serverRowController;

	private UITexture starTexture;

	protected void Awake()
	{
		this.serverRowController = base.transform.parent.parent.gameObject.GetComponent<MonoGameBrowserServerRow>();
	}

	protected void OnClick()
	{
		this.starTexture = base.GetComponent<UITexture>();
		if (this.serverRowController.gameServerInfo.IsFavorite)
		{
			this.starTexture.color = Color.gray;
			this.serverRowController.gameServerInfo.IsFavorite = false;
			base.gameObject.SendMessageUpwards("RemoveFavorite", this.serverRowController.gameServerInfo);
		}
		else
		{
			this.starTexture.color = Color.yellow;
			this.serverRowController.gameServerInfo.IsFavorite = true;
			base.gameObject.SendMessageUpwards("SaveServerAsFavorite", this.serverRowController.gameServerInfo);
		}
	}
}
