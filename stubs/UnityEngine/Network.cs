// Stand-in for the engine's legacy networking: a server or client of this process that always starts; its messages (OnServerInitialized, OnConnectedToServer, OnDisconnectedFromServer) reach the scene's scripts on the next frame.
using System;

namespace UnityEngine
{
	public static class Network
	{
		public static NetworkPeerType peerType { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get; private set; } = new NetworkPlayer(-1, "127.0.0.1", 0);
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static string incomingPassword { get; set; } = "";
		public static int maxConnections { get; set; }
		public static string natFacilitatorIP { get; set; } = "";
		public static int natFacilitatorPort { get; set; }
		internal static int listenPort;

		public static bool HavePublicAddress() { return false; }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			peerType = NetworkPeerType.Server;
			maxConnections = connections;
			Network.listenPort = listenPort;
			player = new NetworkPlayer(0, "127.0.0.1", listenPort);
			Player.Post(() => Player.Broadcast("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort) { return Connect(IP, remotePort, ""); }
		public static NetworkConnectionError Connect(string IP, int remotePort, string password)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			peerType = NetworkPeerType.Client;
			player = new NetworkPlayer(1, "127.0.0.1", 0);
			Player.Post(() => Player.Broadcast("OnConnectedToServer"));
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() { Disconnect(200); }
		public static void Disconnect(int timeout)
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			peerType = NetworkPeerType.Disconnected;
			Player.Post(() => Player.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
		}

		// Every peer is this process.
		public static int GetAveragePing(NetworkPlayer player) { return 0; }

		internal static void Reset()
		{
			peerType = NetworkPeerType.Disconnected;
			player = new NetworkPlayer(-1, "127.0.0.1", 0);
			incomingPassword = natFacilitatorIP = "";
			maxConnections = natFacilitatorPort = listenPort = 0;
		}
	}

	public struct NetworkPlayer : IEquatable<NetworkPlayer>
	{
		readonly int index;
		public NetworkPlayer(int index, string ip, int port) { this.index = index; ipAddress = ip; this.port = port; }
		public NetworkPlayer(string ip, int port) : this(0, ip, port) { }
		public string ipAddress { get; private set; }
		public int port { get; private set; }
		public string guid { get { return "guid-" + index; } }
		public override string ToString() { return index.ToString(); }
		public bool Equals(NetworkPlayer other) { return index == other.index; }
		public override bool Equals(object o) { return o is NetworkPlayer p && Equals(p); }
		public override int GetHashCode() { return index; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
	}

	public struct NetworkViewID : IEquatable<NetworkViewID>
	{
		internal readonly int id;
		internal NetworkViewID(int id) { this.id = id; }
		public bool isMine { get { return true; } }
		public NetworkPlayer owner { get { return Network.player; } }
		public override string ToString() { return "AllocatedID: " + id; }
		public bool Equals(NetworkViewID other) { return id == other.id; }
		public override bool Equals(object o) { return o is NetworkViewID v && Equals(v); }
		public override int GetHashCode() { return id; }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender { get; internal set; }
		public double timestamp { get; internal set; }
		public NetworkView networkView { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError
	{
		InternalDirectConnectFailed = -5, EmptyConnectTarget = -4, IncorrectParameters = -3, CreateSocketOrThreadFailure = -2,
		AlreadyConnectedToAnotherServer = -1, NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18, RSAPublicKeyMismatch = 21,
		ConnectionBanned = 22, InvalidPassword = 23, NATTargetNotConnected = 69, NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
	}
}
