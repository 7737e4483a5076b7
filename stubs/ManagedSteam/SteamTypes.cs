// Stand-in for the Steam wrapper's value types (ManagedSteam.SteamTypes): ids, enums and the server-list records.
using System;
using System.Collections.Generic;

namespace ManagedSteam.SteamTypes
{
	public enum Result { None = 0, OK = 1, Fail = 2 }
	public enum LobbyType { Private = 0, FriendsOnly = 1, Public = 2, Invisible = 3 }
	public enum ServerMode { NoAuthentication = 1, Authentication = 2, AuthenticationAndSecure = 3 }
	public enum ChatRoomEnterResponse { Success = 1, DoesntExist = 2, NotAllowed = 3, Full = 4, Error = 5 }

	public struct AppID : IEquatable<AppID>
	{
		public readonly uint Value;
		public AppID(ulong value) { Value = (uint)value; }
		public bool Equals(AppID o) { return Value == o.Value; }
		public override bool Equals(object o) { return o is AppID a && Equals(a); }
		public override int GetHashCode() { return (int)Value; }
		public override string ToString() { return Value.ToString(); }
	}

	// 64-bit Steam id: universe, account type, instance and account number, as Steam packs them.
	public struct SteamID : IEquatable<SteamID>
	{
		readonly ulong id;
		public SteamID(ulong id) { this.id = id; }
		internal SteamID(uint accountType, uint instance, uint account) { id = (1UL << 56) | ((ulong)accountType << 52) | ((ulong)instance << 32) | account; }
		public ulong AsUInt64 { get { return id; } }
		public bool IsValid { get { return id != 0; } }
		public bool Equals(SteamID o) { return id == o.id; }
		public override bool Equals(object o) { return o is SteamID s && Equals(s); }
		public override int GetHashCode() { return id.GetHashCode(); }
		public static bool operator ==(SteamID a, SteamID b) { return a.id == b.id; }
		public static bool operator !=(SteamID a, SteamID b) { return a.id != b.id; }
		public override string ToString() { return id.ToString(); }
	}

	// Handle of one server-list query; valid until MatchmakingServers.ReleaseRequest.
	public sealed class ServerListRequest
	{
		internal readonly List<GameServerItem> items = new List<GameServerItem>();
		internal bool refreshing = true, released;
	}

	// One server of a list query (Steam's gameserveritem_t), with the rules (key values) its server published.
	public sealed class GameServerItem
	{
		public string ServerName, Map, GameDir, GameDescription, GameTags;
		public uint IP;
		public ushort ConnectionPort, QueryPort;
		public int Ping, Players, MaxPlayers;
		public bool Password, HadSuccessfulResponse;
		public SteamID SteamID;
		public AppID AppID;
		public Dictionary<string, string> Rules;
	}
}
