/*
 * Fills the connect panel that Scenes.BuildMenu created, called after MenuWindows has filled its
 * other windows. Build adds the plain widgets through Scenes.Widget, then List makes two server
 * lists of fixed rows, and NGuiWdwConnectToServer is added last. Each row's label fields are set
 * by reflection from rowLabels.
 */
using UnityEngine;

/// <summary>
/// The connect window of the menu scene: the address, port, password and search boxes, the
/// refresh, back and start buttons, and two server lists (all servers, favourites), each with its
/// sort headers, page labels and a grid of reused rows.
/// </summary>
public static class ServerBrowserWindow
{
    /// <summary>
    /// Each list gets exactly this many row objects and the same value as maxRowsPerPage, so the
    /// two stay equal.
    /// </summary>
    public const int RowsPerPage = 14;

    /// <summary>
    /// Each name must be a public field of MonoGameBrowserServerRow; otherwise GetField returns
    /// null and SetValue throws.
    /// </summary>
    static readonly string[] rowLabels = { "lblGameName", "lblPlayerName", "lblGameMode", "lblLevelName", "lblMaxPlayers", "lblCurrentPlayers", "lblCountryCode", "lblVersion" };

    public static void Build(GameObject _root)
    {
        GameObject wdw = _root.transform.Find("wdw" + EnumNGUIWindow.ConnectToServer).gameObject;
        foreach (string c in new[] { "btnStart", "btnBack", "btnRefresh", "edtServerIP", "edtServerPort", "edtPassword", "edtSearch" })
            Scenes.Widget(wdw, c);
        // On top of Widget's click handler, the refresh button gets a collider and a Background
        // sprite.
        GameObject refresh = wdw.transform.Find("btnRefresh").gameObject;
        refresh.AddComponent<BoxCollider>();
        Scenes.Child(refresh, "Background", typeof(UISprite));
        UIInput search = wdw.transform.Find("edtSearch").GetComponent<UIInput>();
        // The search box's message goes to the panel as OnSearch.
        search.eventReceiver = wdw;
        search.functionName = "OnSearch";
        List(wdw, "lstAllServers", MonoGameBrowserServerList.ServerListType.All);
        List(wdw, "lstFavorites", MonoGameBrowserServerList.ServerListType.Favorites);
        wdw.AddComponent<NGuiWdwConnectToServer>();
    }

    static void List(GameObject _wdw, string _name, MonoGameBrowserServerList.ServerListType _type)
    {
        GameObject go = Scenes.Child(_wdw, _name);
        GameObject grid = Scenes.Child(go, "ServerGrid", typeof(NGUIServerGrid));
        for (int i = 0; i < RowsPerPage; i++)
            Row(grid, "Row" + i);
        MonoGameBrowserServerList list = go.AddComponent<MonoGameBrowserServerList>();
        list.listType = _type;
        list.maxRowsPerPage = RowsPerPage;
        list.ServerListTransform = grid.transform;
        list.PageUiLabel = Scenes.Child(go, "lblPage", typeof(UILabel)).GetComponent<UILabel>();
        list.TotalServers = Scenes.Child(go, "lblTotalServers", typeof(UILabel)).GetComponent<UILabel>();
        // One clickable header, "hdr" plus the column name, per ServerRowColumns value; each knows
        // its list and its column.
        foreach (MonoGameBrowserServerList.ServerRowColumns col in System.Enum.GetValues(typeof(MonoGameBrowserServerList.ServerRowColumns)))
        {
            MonoGameBrowserHeaderSort h = Scenes.Child(go, "hdr" + col, typeof(BoxCollider)).AddComponent<MonoGameBrowserHeaderSort>();
            h.serverListController = list;
            h.columnName = col;
        }
    }

    static void Row(GameObject _grid, string _name)
    {
        GameObject go = Scenes.Child(_grid, _name, typeof(BoxCollider));
        Scenes.Child(go, "Background", typeof(UISprite));
        MonoGameBrowserServerRow row = go.AddComponent<MonoGameBrowserServerRow>();
        foreach (string l in rowLabels)
            typeof(MonoGameBrowserServerRow).GetField(l).SetValue(row, Scenes.Child(go, l, typeof(UILabel)).GetComponent<UILabel>());
        row.texLock = Scenes.Child(go, "texLock", typeof(UITexture)).GetComponent<UITexture>();
        // The star sits under a Favorite object and carries its own collider and
        // MonoGameBrowserFavoritesIcon.
        GameObject star = Scenes.Child(Scenes.Child(go, "Favorite"), "texStar", typeof(UITexture), typeof(BoxCollider));
        row.texStar = star.GetComponent<UITexture>();
        star.AddComponent<MonoGameBrowserFavoritesIcon>();
    }
}
