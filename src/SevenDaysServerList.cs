/*
 * Starts an internet server list query through Steam matchmaking and keeps its request handle.
 * Each server that responds to that request is turned into a GameServerInfo and passed to the
 * master server. The GameServerInfo is built from the server's "gameinfo" rule, or from its game
 * tags when that rule is absent. isRefreshing goes true when a query starts and false when that
 * request completes or Cleanup runs.
 */
using ManagedSteam;
using ManagedSteam.CallbackStructures.ValveMessages;
using ManagedSteam.SteamTypes;

/// <summary>
/// Asks Steam for the game's servers and hands each one that answers, read from its game info,
/// to the master server's list.
/// </summary>
public class SevenDaysServerList
{
    public bool isRefreshing;

    private readonly SteamMasterServer masterServer;
    private ServerListRequest request;

    public SevenDaysServerList(SteamMasterServer _masterServer)
    {
        this.masterServer = _masterServer;
    }

    public void RefreshList()
    {
        if (Steam.Instance == null)
            return;
        // Drops the previous query's handlers and request first, so handlers are not subscribed
        // twice.
        this.Cleanup();
        this.isRefreshing = true;
        Steam.Instance.MatchmakingServers.ServerResponded += this.OnServerResponded;
        Steam.Instance.MatchmakingServers.RefreshComplete += this.OnRefreshComplete;
        this.request = Steam.Instance.MatchmakingServers.RequestInternetServerList(new AppID(251570ul));
    }

    private void OnServerResponded(ServerListRequest _request, int _server)
    {
        // Both events are shared by every matchmaking request, so results for other handles are
        // ignored.
        if (_request != this.request)
            return;
        GameServerItem item = Steam.Instance.MatchmakingServers.GetServerDetails(_request, _server);
        this.masterServer.AddGameServer(new GameServerInfo(item.Rules.ContainsKey("gameinfo") ? item.Rules["gameinfo"] : item.GameTags));
    }

    private void OnRefreshComplete(ServerListRequest _request, MatchMakingServerResponse _response)
    {
        if (_request == this.request)
            this.isRefreshing = false;
    }

    /// <summary>Stops a running query.</summary>
    public void Cleanup()
    {
        this.isRefreshing = false;
        // With no request there is nothing to unsubscribe or release, but isRefreshing is still
        // cleared.
        if (Steam.Instance == null || this.request == null)
            return;
        Steam.Instance.MatchmakingServers.ServerResponded -= this.OnServerResponded;
        Steam.Instance.MatchmakingServers.RefreshComplete -= this.OnRefreshComplete;
        Steam.Instance.MatchmakingServers.ReleaseRequest(this.request);
        this.request = null;
    }
}
