// Stand-in for the Steam wrapper's server browser queries (ISteamMatchmakingServers): lists the game servers registered in this process.
using ManagedSteam.CallbackStructures.ValveMessages;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public delegate void ServerRespondedEvent(ServerListRequest request, int server);
	public delegate void RefreshCompleteEvent(ServerListRequest request, MatchMakingServerResponse response);

	public sealed class MatchmakingServers
	{
		// Each server's answer, then the end of the refresh, arrive on the next callback pump.
		public event ServerRespondedEvent ServerResponded;
		public event RefreshCompleteEvent RefreshComplete;

		public ServerListRequest RequestInternetServerList(AppID appId)
		{
			ServerListRequest request = new ServerListRequest();
			foreach (GameServer s in GameServer.listed)
			{
				if (!s.appId.Equals(appId)) continue;
				request.items.Add(new GameServerItem
				{
					ServerName = s.name, Map = s.map, GameDir = s.modDir, GameDescription = s.product, GameTags = s.tags,
					IP = s.ip != 0 ? s.ip : GameServer.LocalIP, ConnectionPort = s.gamePort, QueryPort = s.queryPort,
					MaxPlayers = s.maxPlayers, Password = s.passwordProtected, SteamID = s.GetSteamID(), AppID = s.appId,
					Rules = new System.Collections.Generic.Dictionary<string, string>(s.keyValues)
				});
			}
			Callbacks.Post(() =>
			{
				for (int i = 0; i < request.items.Count && !request.released; i++)
				{
					request.items[i].HadSuccessfulResponse = true;
					ServerResponded?.Invoke(request, i);
				}
				if (request.released) return;
				request.refreshing = false;
				RefreshComplete?.Invoke(request, request.items.Count > 0 ? MatchMakingServerResponse.ServerResponded : MatchMakingServerResponse.NoServersListedOnMasterServer);
			});
			return request;
		}

		public GameServerItem GetServerDetails(ServerListRequest request, int server) { return request.items[server]; }

		// Cancels a running query and frees the handle.
		public void ReleaseRequest(ServerListRequest request)
		{
			request.released = true;
			request.refreshing = false;
			request.items.Clear();
		}
	}
}
