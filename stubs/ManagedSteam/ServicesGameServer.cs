// Stand-in for the Steam wrapper's game-server services (ServicesGameServer, IGameServer): a logged-on server is listed in this process's server registry.
using System;
using System.Collections.Generic;
using ManagedSteam.Exceptions;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public interface IGameServer
	{
		bool InitGameServer(uint ip, ushort gamePort, ushort queryPort, uint flags, AppID appId, string version);
		void SetDedicatedServer(bool dedicated);
		void SetModDir(string modDir);
		void SetProduct(string product);
		void SetGameTags(string tags);
		void SetMapName(string map);
		void SetMaxPlayerCount(int max);
		void SetPasswordProtected(bool passwordProtected);
		void SetRegion(string region);
		void SetServerName(string name);
		void SetKeyValue(string key, string value);
		void LogOnAnonymous();
		void LogOff();
		bool LoggedOn();
		void EnableHeartbeats(bool active);
		SteamID GetSteamID();
		uint GetPublicIP();
	}

	sealed class GameServer : IGameServer
	{
		// Servers that are logged on with heartbeats on, as the master server would list them.
		internal static readonly List<GameServer> listed = new List<GameServer>();
		internal const uint LocalIP = 0x7F000001;
		static uint lastServer;

		internal uint ip;
		internal ushort gamePort, queryPort;
		internal AppID appId;
		internal string version = "", modDir = "", product = "", tags = "", map = "", region = "", name = "";
		internal bool dedicated, passwordProtected, loggedOn, heartbeats = true;
		internal int maxPlayers;
		internal readonly Dictionary<string, string> keyValues = new Dictionary<string, string>();
		SteamID steamId;

		public bool InitGameServer(uint ip, ushort gamePort, ushort queryPort, uint flags, AppID appId, string version)
		{
			// The flags argument is ignored and the call always succeeds, whereas Steam's
			// InitGameServer can fail.
			this.ip = ip; this.gamePort = gamePort; this.queryPort = queryPort; this.appId = appId; this.version = version;
			return true;
		}

		public void SetDedicatedServer(bool dedicated) { this.dedicated = dedicated; }
		public void SetModDir(string modDir) { this.modDir = modDir; }
		public void SetProduct(string product) { this.product = product; }
		public void SetGameTags(string tags) { this.tags = tags; }
		public void SetMapName(string map) { this.map = map; }
		public void SetMaxPlayerCount(int max) { maxPlayers = max; }
		public void SetPasswordProtected(bool passwordProtected) { this.passwordProtected = passwordProtected; }
		public void SetRegion(string region) { this.region = region; }
		public void SetServerName(string name) { this.name = name; }
		public void SetKeyValue(string key, string value) { keyValues[key] = value; }

		public void LogOnAnonymous()
		{
			// Logging on is immediate here, with no connected callback such as Steam sends once
			// the server reaches it.
			if (!steamId.IsValid) steamId = new SteamID(4, 0, ++lastServer);
			loggedOn = true;
			UpdateListing();
		}

		public void LogOff() { loggedOn = false; UpdateListing(); }
		public bool LoggedOn() { return loggedOn; }
		public void EnableHeartbeats(bool active) { heartbeats = active; UpdateListing(); }
		public SteamID GetSteamID() { return loggedOn ? steamId : default(SteamID); }
		/// <summary>
		/// Gives LocalIP while logged on, not the public address Steam reports.
		/// </summary>
		public uint GetPublicIP() { return loggedOn ? LocalIP : 0; }

		void UpdateListing()
		{
			listed.Remove(this);
			if (loggedOn && heartbeats) listed.Add(this);
		}
	}

	public sealed class ServicesGameServer
	{
		public delegate void ExceptionDelegate(Exception e);
		public static ServicesGameServer Instance { get; private set; }
		public event ExceptionDelegate ExceptionThrown;
		public IGameServer GameServer { get; private set; }
		public bool IsAvailable { get { return Instance == this; } }

		public static ServicesGameServer Initialize(uint ip, ushort steamPort, ushort gamePort, ushort queryPort, ServerMode mode, string version)
		{
			if (Instance != null) throw new AlreadyLoadedException("The game server is already initialized.");
			// steamPort and mode are ignored, and start-up cannot fail here as Steam's
			// initialization can.
			GameServer server = new GameServer { ip = ip, gamePort = gamePort, queryPort = queryPort, version = version };
			return Instance = new ServicesGameServer { GameServer = server };
		}

		public void Update() { Callbacks.Run(ExceptionThrown == null ? null : new Action<Exception>(ExceptionThrown)); }

		public void Shutdown()
		{
			GameServer.LogOff();
			if (Instance == this) Instance = null;
		}

		public void ReleaseManagedResources() { Shutdown(); }
	}
}
