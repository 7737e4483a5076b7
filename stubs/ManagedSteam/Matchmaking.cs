// Stand-in for the Steam wrapper's lobby matchmaking (IMatchmaking): lobbies live in this process; results arrive on the next callback pump.
using System.Collections.Generic;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public interface IMatchmaking
	{
		event ResultEvent<LobbyCreated> LobbyCreatedResult;
		event ResultEvent<LobbyEnter> LobbyEnterResult;
		void CreateLobby(LobbyType type, int maxMembers);
		void JoinLobby(SteamID lobby);
		void LeaveLobby(SteamID lobby);
		bool SetLobbyData(SteamID lobby, string key, string value);
		string GetLobbyData(SteamID lobby, string key);
		int GetNumLobbyMembers(SteamID lobby);
	}

	sealed class Matchmaking : IMatchmaking
	{
		sealed class Lobby
		{
			public int maxMembers;
			public SteamID owner;
			public readonly List<SteamID> members = new List<SteamID>();
			public readonly Dictionary<string, string> data = new Dictionary<string, string>();
		}

		static readonly Dictionary<SteamID, Lobby> lobbies = new Dictionary<SteamID, Lobby>();
		static uint lastLobby;
		readonly User user;

		internal Matchmaking(User user) { this.user = user; }

		public event ResultEvent<LobbyCreated> LobbyCreatedResult;
		public event ResultEvent<LobbyEnter> LobbyEnterResult;

		/// <summary>
		/// The lobby type is ignored here and only LobbyCreatedResult fires; Steam also uses the
		/// type to set who may find or join the lobby, and sends the creator a LobbyEnter result.
		/// </summary>
		public void CreateLobby(LobbyType type, int maxMembers)
		{
			Callbacks.Post(() =>
			{
				SteamID id = new SteamID(8, 0x40000, ++lastLobby);
				Lobby lobby = new Lobby { maxMembers = maxMembers, owner = user.GetSteamID() };
				lobby.members.Add(lobby.owner);
				lobbies[id] = lobby;
				LobbyCreatedResult?.Invoke(new LobbyCreated { Result = Result.OK, SteamIDLobby = id }, false);
			});
		}

		public void JoinLobby(SteamID lobbyId)
		{
			Callbacks.Post(() =>
			{
				ChatRoomEnterResponse response = ChatRoomEnterResponse.DoesntExist;
				if (lobbies.TryGetValue(lobbyId, out Lobby lobby))
				{
					SteamID me = user.GetSteamID();
					response = lobby.members.Contains(me) || lobby.members.Count < lobby.maxMembers ? ChatRoomEnterResponse.Success : ChatRoomEnterResponse.Full;
					if (response == ChatRoomEnterResponse.Success && !lobby.members.Contains(me)) lobby.members.Add(me);
				}
				LobbyEnterResult?.Invoke(new LobbyEnter { SteamIDLobby = lobbyId, ChatRoomEnterResponse = response }, false);
			});
		}

		public void LeaveLobby(SteamID lobbyId)
		{
			if (!lobbies.TryGetValue(lobbyId, out Lobby lobby)) return;
			lobby.members.Remove(user.GetSteamID());
			if (lobby.members.Count == 0) lobbies.Remove(lobbyId);
			else if (lobby.owner == user.GetSteamID()) lobby.owner = lobby.members[0];
		}

		internal void LeaveAll()
		{
			foreach (SteamID id in new List<SteamID>(lobbies.Keys)) LeaveLobby(id);
		}

		// Only the lobby's owner may write its data.
		public bool SetLobbyData(SteamID lobbyId, string key, string value)
		{
			if (!lobbies.TryGetValue(lobbyId, out Lobby lobby) || lobby.owner != user.GetSteamID()) return false;
			lobby.data[key] = value;
			return true;
		}

		public string GetLobbyData(SteamID lobbyId, string key)
		{
			return lobbies.TryGetValue(lobbyId, out Lobby lobby) && lobby.data.TryGetValue(key, out string v) ? v : string.Empty;
		}

		public int GetNumLobbyMembers(SteamID lobbyId)
		{
			// Counts the members of any known lobby, while Steam gives 0 for a lobby the user is
			// not a member of.
			return lobbies.TryGetValue(lobbyId, out Lobby lobby) ? lobby.members.Count : 0;
		}
	}
}
