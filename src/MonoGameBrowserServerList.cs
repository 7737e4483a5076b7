/*
 * Drives one page of an NGUI server browser. It pulls GameServerInfo entries either from a Steam
 * master server (All) or from the favorites store (Favorites), filters them by a search phrase,
 * sorts them by the chosen column and writes one page into pre-built row objects under
 * ServerListTransform. Update redraws every frame, so the sort order and favorite flags are
 * recomputed all the time, not only on demand. The property setters and refresh methods change the
 * shared page, sort and search state before a redraw. Each row receives SetRemoteGameServerInfo as
 * a callback, which stores a server in RemoteGameServerInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MonoGameBrowserServerList : MonoBehaviour
{
	public enum ServerListType
	{
		All,
		Favorites
	}

	public enum ServerRowColumns
	{
		IsDedicated,
		IsFavorite,
		IsPasswordProtected,
		GameName,
		GameHost,
		LevelName,
		GameType,
		GameMode,
		CurrentPlayers,
		MaxPlayers,
		CountryCode,
		Version,
		Nothing
	}

	public delegate GameServerInfo DelegateGetRemoteGameServerInfo();

	public delegate void DelegateSetRemoteGameServerInfo(GameServerInfo _remoteGameServerInfo);

	public MonoGameBrowserServerList.ServerListType listType;

	public GameObject ServerRowPrefab;

	public Transform ServerListTransform;

	/// <summary>
	/// ServerListTransform must have at least this many row children, because a redraw addresses
	/// child indexes 0 through maxRowsPerPage - 1.
	/// </summary>
	public int maxRowsPerPage = 100;

	public UILabel PageUiLabel;

	public UILabel TotalServers;

	public GameServerInfo RemoteGameServerInfo;

	private List<GameServerInfo> gameServerList = new List<GameServerInfo>();

	/// <summary>
	/// Seconds the refresh button stays disabled after a refresh of the All list.
	/// </summary>
	private float buttonDelay = 3f;

	private MasterServerConnection masterServer;

	private FavoriteServers faveServers;

	private NGUIServerGrid grid;

	private int totalPageCount;

	private int currentPage;

	private string searchKeyphrase = string.Empty;

	private MonoGameBrowserServerList.ServerRowColumns sortColumn = MonoGameBrowserServerList.ServerRowColumns.GameHost;

	/// <summary>
	/// Last column picked through SortColumn; picking it again flips the direction. It starts at
	/// the enum default, IsDedicated.
	/// </summary>
	private MonoGameBrowserServerList.ServerRowColumns currentColumn;

	/// <summary>
	/// When true, SortList orders descending.
	/// </summary>
	private bool sortFlipped;

	private Transform refreshButton;

	public int TotalPageCount
	{
		get
		{
			return this.totalPageCount;
		}
	}

	public int CurrentPage
	{
		get
		{
			return this.currentPage;
		}
		// Changing the page redraws at once with the current sort and search phrase.
		set
		{
			this.currentPage = value;
			this.SortList(this.gameServerList);
			this.PopulateServerListView();
		}
	}

	public MonoGameBrowserServerList.ServerRowColumns SortColumn
	{
		get
		{
			return this.sortColumn;
		}
		// Picking the same column twice in a row toggles between ascending and descending, and any
		// pick returns to the first page.
		set
		{
			this.sortColumn = value;
			if (this.currentColumn == this.sortColumn)
			{
				this.sortFlipped = !this.sortFlipped;
			}
			this.currentColumn = this.sortColumn;
			this.currentPage = 0;
			this.PopulateServerListView();
		}
	}

	/// <summary>
	/// Creates a master server only for the All list, but connects favorites for both list types,
	/// since every redraw checks favorites to set IsFavorite.
	/// </summary>
	protected void OnEnable()
	{
		this.grid = this.ServerListTransform.gameObject.GetComponent<NGUIServerGrid>();
		if (this.listType == MonoGameBrowserServerList.ServerListType.All)
		{
			this.masterServer = new SteamMasterServer();
		}
		this.faveServers = new FavoriteServers();
		this.faveServers.Connect(this);
		this.TotalServers.text = string.Format("Servers Total: {0}", this.gameServerList.Count);
		// The count is divided as integers before the float cast, then 1 is added. So 250 servers
		// at 100 rows gives 2 + 1 = 3 pages, and 0 servers gives 1.
		this.totalPageCount = Mathf.CeilToInt((float)(this.gameServerList.Count / this.maxRowsPerPage)) + 1;
		if (this.totalPageCount == 0)
		{
			this.totalPageCount = 1;
		}
		this.PageUiLabel.text = string.Format("Page\n{0}/{1}", this.currentPage + 1, this.totalPageCount);
		// The button is found by GameObject name, so a wdwConnectToServer object with a btnRefresh
		// child must exist when this component is enabled.
		this.refreshButton = GameObject.Find("wdwConnectToServer").transform.FindChild("btnRefresh");
	}

	/// <summary>
	/// For All, the list is replaced every frame from the master server. For Favorites, it is
	/// reloaded only while empty, which is how a Clear in RefreshServerList triggers a reload.
	/// </summary>
	protected void Update()
	{
		if (this.listType == MonoGameBrowserServerList.ServerListType.All)
		{
			this.gameServerList = this.masterServer.GetGameServerList();
		}
		if (this.gameServerList.Count > 0)
		{
			this.PopulateServerListView();
		}
		if (this.gameServerList.Count == 0)
		{
			this.GetServerList();
			this.PopulateServerListView();
		}
	}

	/// <summary>
	/// Every column sorts by a string key using the default string ordering. Columns without a
	/// branch, such as Nothing, keep the GameName key.
	/// </summary>
	protected List<GameServerInfo> SortList(List<GameServerInfo> gameServerList)
	{
		List<GameServerInfo> result = new List<GameServerInfo>();
		Func<GameServerInfo, string> keySelector = (GameServerInfo o) => o.GameName;
		Func<GameServerInfo, int> keySelector2 = (GameServerInfo o) => o.Port;
		bool flag = false;
		if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.GameName)
		{
			keySelector = ((GameServerInfo o) => o.GameName);
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.CurrentPlayers)
		{
			// Counts are padded to two digits so that string order matches number order up to 99:
			// 5 becomes "05" and sorts before "12".
			keySelector = ((GameServerInfo o) => (o.CurrentPlayers >= 10) ? o.CurrentPlayers.ToString() : ("0" + o.CurrentPlayers));
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.GameMode)
		{
			keySelector = ((GameServerInfo o) => o.GameMode);
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.GameType)
		{
			keySelector = ((GameServerInfo o) => o.GameType);
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.IsDedicated)
		{
			// Flags map to "00" and "01", so ascending order puts false first.
			keySelector = ((GameServerInfo o) => (!o.IsDedicated) ? "00" : "01");
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.IsPasswordProtected)
		{
			keySelector = ((GameServerInfo o) => (!o.IsPasswordProtected) ? "00" : "01");
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.LevelName)
		{
			keySelector = ((GameServerInfo o) => o.LevelName);
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.MaxPlayers)
		{
			keySelector = ((GameServerInfo o) => (o.MaxPlayers >= 10) ? o.MaxPlayers.ToString() : ("0" + o.MaxPlayers));
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.CountryCode)
		{
			keySelector = ((GameServerInfo o) => o.CountryCode);
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.GameHost)
		{
			keySelector = ((GameServerInfo o) => o.GameHost);
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.IsFavorite)
		{
			keySelector = ((GameServerInfo o) => (!o.IsFavorite) ? "00" : "01");
		}
		else if (this.sortColumn == MonoGameBrowserServerList.ServerRowColumns.Version)
		{
			keySelector = ((GameServerInfo o) => o.Version);
		}
		if (flag)
		{
			if (this.sortFlipped)
			{
				result = (from o in gameServerList
				orderby keySelector2(o) descending
				select o).ToList<GameServerInfo>();
			}
			else
			{
				result = (from o in gameServerList
				orderby keySelector2(o)
				select o).ToList<GameServerInfo>();
			}
		}
		else if (this.sortFlipped)
		{
			// LINQ orderby is a stable sort, so servers with equal keys keep their incoming order.
			result = (from o in gameServerList
			orderby keySelector(o) descending
			select o).ToList<GameServerInfo>();
		}
		else
		{
			result = (from o in gameServerList
			orderby keySelector(o)
			select o).ToList<GameServerInfo>();
		}
		return result;
	}

	/// <summary>
	/// Disables the refresh button, waits buttonDelay seconds, then enables it again;
	/// RefreshServerList starts this as a coroutine.
	/// </summary>
	protected IEnumerator RefreshButtonUpdate()
	{
		this.RefreshButtonDisable();
		yield return new WaitForSeconds(this.buttonDelay);
		this.RefreshButtonEnable();
		yield break;
	}

	public void RefreshButtonDisable()
	{
		// Turning off the BoxCollider stops NGUI from delivering clicks to the button, and the
		// grey tint shows the disabled state.
		this.refreshButton.gameObject.GetComponent<BoxCollider>().enabled = false;
		this.refreshButton.FindChild("Background").GetComponent<UISprite>().color = Color.grey;
	}

	public void RefreshButtonEnable()
	{
		this.refreshButton.gameObject.GetComponent<BoxCollider>().enabled = true;
		this.refreshButton.FindChild("Background").GetComponent<UISprite>().color = Color.white;
	}

	/// <summary>
	/// Returns to page 0 and clears the search phrase. For All, it throttles the button and empties
	/// the list, which Update then refills from the master server. For Favorites, it reconnects the
	/// store and empties the list so that the empty-list branch in Update reloads it.
	/// </summary>
	public void RefreshServerList()
	{
		this.currentPage = 0;
		this.searchKeyphrase = string.Empty;
		if (this.listType == MonoGameBrowserServerList.ServerListType.All)
		{
			base.StartCoroutine(this.RefreshButtonUpdate());
			if (this.gameServerList.Count > 0)
			{
				this.gameServerList.Clear();
			}
		}
		else if (this.listType == MonoGameBrowserServerList.ServerListType.Favorites)
		{
			this.faveServers.Disconnect();
			if (this.gameServerList.Count > 0)
			{
				this.gameServerList.Clear();
			}
			this.faveServers.Connect(this);
		}
	}

	public void FilterGameServers(string searchText)
	{
		this.PopulateServerListView(searchText);
	}

	/// <summary>
	/// Case-sensitive substring match on name or host; an empty phrase matches every server.
	/// </summary>
	public List<GameServerInfo> Filtering(string searchText)
	{
		return (from server in this.gameServerList
		where server.GameName.Contains(searchText) || server.GameHost.Contains(searchText)
		select server).ToList<GameServerInfo>();
	}

	/// <summary>
	/// Matches favorites by IP and port only, ignoring GUID, and removes every match. The matches
	/// are collected into a new list before any RemoveGame call.
	/// </summary>
	public void RemoveFavorite(GameServerInfo gameInfo)
	{
		List<GameServerInfo> list = (from server in this.faveServers.GetGameServerList()
		where server.IP == gameInfo.IP && server.Port == gameInfo.Port
		select server).ToList<GameServerInfo>();
		foreach (GameServerInfo gameInfo2 in list)
		{
			this.faveServers.RemoveGame(gameInfo2);
		}
	}

	/// <summary>
	/// Sets IsFavorite on the passed object in every case, but registers it only when no favorite
	/// has the same IP and port. Registration runs as a coroutine on this component.
	/// </summary>
	public void SaveServerAsFavorite(GameServerInfo gameInfo)
	{
		gameInfo.IsFavorite = true;
		List<GameServerInfo> list = (from server in this.faveServers.GetGameServerList()
		where server.IP == gameInfo.IP && server.Port == gameInfo.Port
		select server).ToList<GameServerInfo>();
		if (list.Count == 0)
		{
			base.StartCoroutine(this.faveServers.RegisterGame(gameInfo));
		}
	}

	public void PopulateServerListView()
	{
		this.PopulateServerListView(this.searchKeyphrase);
	}

	/// <summary>
	/// Stores the phrase so that later redraws without a phrase, including the one Update makes
	/// each frame, keep the same filter.
	/// </summary>
	public void PopulateServerListView(string searchText)
	{
		this.searchKeyphrase = searchText;
		// The total counts the unfiltered list, not the servers that pass the search.
		this.TotalServers.text = string.Format("Servers Total: {0}", this.gameServerList.Count);
		this.totalPageCount = Mathf.CeilToInt((float)(this.gameServerList.Count / this.maxRowsPerPage)) + 1;
		this.PageUiLabel.text = string.Format("Page\n{0}/{1}", this.currentPage + 1, this.totalPageCount);
		// With no servers, the first 14 rows are hidden, and the page loop below then hides the
		// page's rows as well.
		if (this.gameServerList.Count == 0)
		{
			for (int i = 0; i < 14; i++)
			{
				GameObject gameObject = this.ServerListTransform.GetChild(i).gameObject;
				MonoGameBrowserServerRow component = gameObject.GetComponent<MonoGameBrowserServerRow>();
				component.HideGameInfo();
			}
		}
		// Filtering runs before sorting, and paging then applies to the filtered, sorted list.
		List<GameServerInfo> serverList = this.SortList(this.Filtering(searchText));
		int num = 0;
		// Covers one page of indexes. Page 2 with 100 rows per page reads entries 200 to 299 into
		// rows 0 to 99, and any index past the end hides its row.
		for (int j = this.currentPage * this.maxRowsPerPage; j < this.currentPage * this.maxRowsPerPage + this.maxRowsPerPage; j++)
		{
			if (j < serverList.Count)
			{
				GameServerInfo gameInfo = serverList[j];
				// IsFavorite is recomputed on each redraw by matching IP and port against the
				// favorites store; in the Favorites list, every row is marked.
				IEnumerable<GameServerInfo> source = from gI in this.faveServers.GetGameServerList()
				where gI.IP == gameInfo.IP && gI.Port == gameInfo.Port
				select gI;
				if (source.Count<GameServerInfo>() > 0 || this.listType == MonoGameBrowserServerList.ServerListType.Favorites)
				{
					gameInfo.IsFavorite = true;
				}
				else
				{
					gameInfo.IsFavorite = false;
				}
				GameObject gameObject2 = this.ServerListTransform.GetChild(num).gameObject;
				MonoGameBrowserServerRow component2 = gameObject2.GetComponent<MonoGameBrowserServerRow>();
				// The row gets SetRemoteGameServerInfo as its callback for handing a server back
				// to this list.
				component2.SetGameInfo(gameInfo, new MonoGameBrowserServerList.DelegateSetRemoteGameServerInfo(this.SetRemoteGameServerInfo));
			}
			else
			{
				GameObject gameObject3 = this.ServerListTransform.GetChild(num).gameObject;
				MonoGameBrowserServerRow component3 = gameObject3.GetComponent<MonoGameBrowserServerRow>();
				component3.HideGameInfo();
			}
			num++;
		}
		// Lays the grid out now and also sets its repositionNow flag.
		this.grid.Reposition();
		this.grid.repositionNow = true;
	}

	public void SetRemoteGameServerInfo(GameServerInfo _gsInfo)
	{
		this.RemoteGameServerInfo = _gsInfo;
	}

	/// <summary>
	/// Replaces gameServerList with the list from the source that matches listType.
	/// </summary>
	protected void GetServerList()
	{
		if (this.listType == MonoGameBrowserServerList.ServerListType.All)
		{
			this.gameServerList = this.masterServer.GetGameServerList();
		}
		else if (this.listType == MonoGameBrowserServerList.ServerListType.Favorites)
		{
			this.gameServerList = this.faveServers.GetGameServerList();
		}
	}
}
