using UnityEngine;

/// <summary>
/// The server browser: the lists of servers (all, favourites), the address and port of the server
/// to join with its password, a search that filters the lists, refresh, back and start (join).
/// </summary>
public class NGuiWdwConnectToServer : MonoBehaviour, INGuiButtonOnClick
{
	private GUIWindowManager windowManager;
	private Transform btnStart;
	private Transform btnBack;
	private Transform btnRefresh;
	private UIInput edtServerIP;
	private UIInput edtServerPort;
	private UIInput edtPassword;
	private MonoGameBrowserServerList[] serverLists;

	protected void Awake()
	{
		windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));
		btnStart = button("btnStart");
		btnBack = button("btnBack");
		btnRefresh = button("btnRefresh");
		edtServerIP = transform.Find("edtServerIP").GetComponent<UIInput>();
		edtServerPort = transform.Find("edtServerPort").GetComponent<UIInput>();
		edtPassword = transform.Find("edtPassword").GetComponent<UIInput>();
		serverLists = GetComponentsInChildren<MonoGameBrowserServerList>(true);
	}

	private Transform button(string _name)
	{
		Transform t = transform.Find(_name);
		t.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		return t;
	}

	protected void OnEnable()
	{
		edtServerIP.text = GamePrefs.GetString(EnumGamePrefs.ConnectToServerIP);
		edtServerPort.text = GamePrefs.GetInt(EnumGamePrefs.ConnectToServerPort).ToString();
	}

	/// <summary>The search box's text filters every list.</summary>
	protected void OnSearch(string _text)
	{
		foreach (MonoGameBrowserServerList list in serverLists)
			list.FilterGameServers(_text);
	}

	public void NGuiButtonOnClick(Transform _t)
	{
		if (_t == btnStart)
		{
			connect();
		}
		else if (_t == btnBack)
		{
			windowManager.Close(EnumNGUIWindow.ConnectToServer.ToString());
			windowManager.Open(EnumNGUIWindow.TitleMenu.ToString(), true);
		}
		else if (_t == btnRefresh)
		{
			foreach (MonoGameBrowserServerList list in serverLists)
				list.RefreshServerList();
		}
	}

	/// <summary>
	/// Joins the server of the address and port: a password typed in is kept for the chosen server,
	/// else the one kept for it is used.
	/// </summary>
	private void connect()
	{
		int port;
		if (!int.TryParse(edtServerPort.text.Trim(), out port))
			return;
		string ip = edtServerIP.text.Trim();
		GamePrefs.Set(EnumGamePrefs.ConnectToServerIP, ip);
		GamePrefs.Set(EnumGamePrefs.ConnectToServerPort, port);
		string password = edtPassword.text;
		GameServerInfo info = null;
		foreach (MonoGameBrowserServerList list in serverLists)
		{
			if (list.RemoteGameServerInfo != null && list.RemoteGameServerInfo.IP == ip && list.RemoteGameServerInfo.Port == port)
				info = list.RemoteGameServerInfo;
		}
		if (info != null && password.Length > 0)
			info.SavePassword(password);
		else if (info != null && info.IsPasswordCached())
			password = info.GetPassword();
		windowManager.Close(EnumNGUIWindow.ConnectToServer.ToString());
		if (info != null)
			SingletonMonoBehaviour<ConnectionManager>.Instance.Connect(info, password);
		else
			SingletonMonoBehaviour<ConnectionManager>.Instance.Connect(ip, port, password);
	}
}
