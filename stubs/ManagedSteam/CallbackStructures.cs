// Stand-in for the Steam wrapper's callback records (ManagedSteam.CallbackStructures and its ValveMessages).
using ManagedSteam.SteamTypes;

namespace ManagedSteam.CallbackStructures
{
	public struct LobbyCreated { public Result Result; public SteamID SteamIDLobby; }
	public struct LobbyEnter { public SteamID SteamIDLobby; public ChatRoomEnterResponse ChatRoomEnterResponse; }
	public struct GameLobbyJoinRequested { public SteamID LobbyID; public SteamID FriendID; }
	public struct GameServerChangeRequested { public string Server; public string Password; }
}

namespace ManagedSteam.CallbackStructures.ValveMessages
{
	public enum MatchMakingServerResponse { ServerResponded = 0, ServerFailedToRespond = 1, NoServersListedOnMasterServer = 2 }
}
