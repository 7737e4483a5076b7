/*
 * Shows one row of the server browser. SetGameInfo fills the labels and icon colors and reveals
 * the children, while HideGameInfo drops the info and hides them. A static selectedServer shared
 * by every row is set on click, and each LateUpdate compares against it to color the row white
 * when selected and gray otherwise. A click copies the server's IP and port into the connect
 * window's inputs and the connect prefs, then invokes the list's callback. A double-click does the
 * same and then triggers the connect window's start button. Start must have found the Background
 * sprite before clicks or LateUpdate use it.
 */
using System;
using UnityEngine;

public class MonoGameBrowserServerRow : MonoBehaviour
{
	public GameServerInfo gameServerInfo;

	public UILabel lblCurrentPlayers;

	public UILabel lblGameMode;

	public UILabel lblGameName;

	public UILabel lblLevelName;

	public UILabel lblMaxPlayers;

	public UILabel lblCountryCode;

	public UILabel lblPlayerName;

	public UILabel lblVersion;

	public UITexture texLock;

	public UITexture texStar;

	private UISprite background;

	private UIInput serverIpInput;

	private UIInput serverPortInput;

	private MonoGameBrowserServerList.DelegateSetRemoteGameServerInfo setRemoteGameServerInfo;

	/// <summary>
	/// Static, so every row sees the same selection and at most one row's info counts as selected.
	/// </summary>
	private static GameServerInfo selectedServer;

	/// <summary>
	/// Set by SetGameInfo and cleared by HideGameInfo; while false, Update blanks the labels each
	/// frame and LateUpdate keeps the row gray.
	/// </summary>
	private bool hasGameInfo;

	public void SetGameInfo(GameServerInfo gameServerInfo, MonoGameBrowserServerList.DelegateSetRemoteGameServerInfo _setRemoteGameServerInfo)
	{
		this.gameServerInfo = gameServerInfo;
		this.hasGameInfo = true;
		this.setRemoteGameServerInfo = _setRemoteGameServerInfo;
		this.lblGameName.text = gameServerInfo.GameName;
		this.lblPlayerName.text = gameServerInfo.GameHost;
		this.lblGameMode.text = gameServerInfo.GameMode;
		this.lblLevelName.text = gameServerInfo.LevelName;
		this.lblMaxPlayers.text = gameServerInfo.MaxPlayers.ToString();
		this.lblCurrentPlayers.text = gameServerInfo.CurrentPlayers.ToString();
		this.lblCountryCode.text = gameServerInfo.CountryCode;
		// Strips "Alpha" and trims the rest, so "Alpha 8.7" shows as "8.7".
		this.lblVersion.text = gameServerInfo.Version.Replace("Alpha", string.Empty).Trim();
		if (gameServerInfo.IsFavorite)
		{
			this.texStar.color = Color.yellow;
		}
		else
		{
			this.texStar.color = Color.gray;
		}
		if (gameServerInfo.IsPasswordProtected)
		{
			this.texLock.color = Color.white;
		}
		else
		{
			this.texLock.color = Color.gray;
		}
		// EnableChildren returns early on null info, so a row given null stays hidden.
		this.EnableChildren();
	}

	public void HideGameInfo()
	{
		this.hasGameInfo = false;
		// DisableChildren also nulls gameServerInfo, so OnClick and OnDoubleClick ignore a hidden
		// row.
		this.DisableChildren();
	}

	protected void OnClick()
	{
		if (this.gameServerInfo == null)
		{
			return;
		}
		Transform window = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.ConnectToServer);
		this.serverIpInput = window.Find("edtServerIP").GetComponent<UIInput>();
		this.serverPortInput = window.Find("edtServerPort").GetComponent<UIInput>();
		this.serverIpInput.text = this.gameServerInfo.IP;
		this.serverPortInput.text = this.gameServerInfo.Port.ToString();
		GamePrefs.Set(EnumGamePrefs.ConnectToServerIP, this.gameServerInfo.IP);
		GamePrefs.Set(EnumGamePrefs.ConnectToServerPort, this.gameServerInfo.Port);
		// Setting the shared selection lets every row's LateUpdate recolor itself, which
		// unhighlights the previously selected row.
		MonoGameBrowserServerRow.selectedServer = this.gameServerInfo;
		this.setRemoteGameServerInfo.Invoke(this.gameServerInfo);
		this.background.color = Color.white;
	}

	protected void OnDoubleClick()
	{
		if (this.gameServerInfo == null)
		{
			return;
		}
		Transform window = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.ConnectToServer);
		this.serverIpInput = window.Find("edtServerIP").GetComponent<UIInput>();
		this.serverPortInput = window.Find("edtServerPort").GetComponent<UIInput>();
		this.serverIpInput.text = this.gameServerInfo.IP;
		this.serverPortInput.text = this.gameServerInfo.Port.ToString();
		GamePrefs.Set(EnumGamePrefs.ConnectToServerIP, this.gameServerInfo.IP);
		GamePrefs.Set(EnumGamePrefs.ConnectToServerPort, this.gameServerInfo.Port);
		MonoGameBrowserServerRow.selectedServer = this.gameServerInfo;
		this.setRemoteGameServerInfo.Invoke(this.gameServerInfo);
		this.background.color = Color.white;
		// Passes the btnStart transform to the window's button handler, the same path a click on
		// the start button takes.
		window.gameObject.GetComponent<NGuiWdwConnectToServer>().NGuiButtonOnClick(window.FindChild("btnStart"));
	}

	protected void Start()
	{
		this.background = base.transform.FindChild("Background").gameObject.GetComponent<UISprite>();
	}

	protected void Update()
	{
		if (!this.hasGameInfo)
		{
			this.lblGameName.text = string.Empty;
			this.lblPlayerName.text = string.Empty;
			this.lblGameMode.text = string.Empty;
			this.lblLevelName.text = string.Empty;
			this.lblMaxPlayers.text = string.Empty;
			this.lblCurrentPlayers.text = string.Empty;
			this.lblCountryCode.text = string.Empty;
		}
	}

	protected void LateUpdate()
	{
		// Rows match the selection by GetHashCode rather than by reference.
		if (this.hasGameInfo && this.gameServerInfo != null && MonoGameBrowserServerRow.selectedServer != null && this.gameServerInfo.GetHashCode() == MonoGameBrowserServerRow.selectedServer.GetHashCode())
		{
			this.background.color = Color.white;
		}
		else
		{
			this.background.color = Color.gray;
		}
	}

	protected void DisableChildren()
	{
		this.gameServerInfo = null;
		// Disabling the collider stops the empty row from receiving clicks.
		base.collider.enabled = false;
		foreach (object obj in base.transform)
		{
			Transform transform = (Transform)obj;
			// Every child except Background is deactivated; Background stays active and only its
			// sprite is hidden.
			if (!transform.name.Equals("Background"))
			{
				transform.gameObject.SetActive(false);
			}
			else
			{
				transform.gameObject.GetComponent<UISprite>().enabled = false;
			}
		}
	}

	protected void EnableChildren()
	{
		if (this.gameServerInfo == null)
		{
			return;
		}
		base.collider.enabled = true;
		foreach (object obj in base.transform)
		{
			Transform transform = (Transform)obj;
			if (!transform.name.Equals("Background"))
			{
				transform.gameObject.SetActive(true);
			}
			else
			{
				transform.gameObject.GetComponent<UISprite>().enabled = true;
			}
		}
	}
}
