// Stand-in for the engine's legacy networking: a server fails where its port is taken; a client's connect asks the server over the game's own TCP link (its password against incomingPassword); the messages (OnServerInitialized, OnConnectedToServer, OnFailedToConnect, OnDisconnectedFromServer) reach the scene's scripts on the next frame.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
	public static class Network
	{
		public static NetworkPeerType peerType { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get; private set; } = new NetworkPlayer(-1, "127.0.0.1", 0);
		/// <summary>
		/// This is always empty here. Unity lists the players connected to this peer.
		/// </summary>
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static string incomingPassword { get; set; } = "";
		public static int maxConnections { get; set; }
		public static string natFacilitatorIP { get; set; } = "";
		public static int natFacilitatorPort { get; set; }
		internal static int listenPort;

		/// <summary>
		/// This always gives false here. Unity tests whether this machine has a public IP address.
		/// </summary>
		public static bool HavePublicAddress() { return false; }

		/// <summary>
		/// useNat is ignored, and no socket stays open because the port is only probed. Unity
		/// starts listening on the port.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			try
			{
				TcpListener probe = new TcpListener(IPAddress.Any, listenPort);
				probe.Start();
				probe.Stop();
			}
			catch (SocketException e)
			{
				Debug.Log("Network.InitializeServer: port " + listenPort + ": " + e.Message);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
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
			peerType = NetworkPeerType.Connecting;
			new Thread(() => ConnectOnLink(IP, remotePort, password ?? "")) { IsBackground = true, Name = "Network.Connect" }.Start();
			return NetworkConnectionError.NoError;
		}

		// The link's first int is a client id; 0, which no client takes, carries the password. The server answers with the error (NoError or InvalidPassword) and the address it sees.
		static void ConnectOnLink(string ip, int port, string password)
		{
			NetworkConnectionError error = NetworkConnectionError.ConnectionFailed;
			string address = null;
			int localPort = 0;
			try
			{
				using (TcpClient c = new TcpClient())
				{
					if (!c.ConnectAsync(ip, port).Wait(5000)) throw new TimeoutException("no answer");
					c.ReceiveTimeout = 5000;
					localPort = ((IPEndPoint)c.Client.LocalEndPoint).Port;
					BinaryWriter w = new BinaryWriter(c.GetStream());
					w.Write(0);
					w.Write(password);
					w.Flush();
					BinaryReader r = new BinaryReader(c.GetStream());
					error = (NetworkConnectionError)r.ReadInt32();
					address = r.ReadString();
				}
			}
			catch (Exception e)
			{
				Debug.Log("Network.Connect to " + ip + ":" + port + ": " + (e.InnerException ?? e).Message);
			}
			Player.Post(() =>
			{
				if (peerType != NetworkPeerType.Connecting) return;
				if (error != NetworkConnectionError.NoError)
				{
					peerType = NetworkPeerType.Disconnected;
					Player.Broadcast("OnFailedToConnect", error);
					return;
				}
				peerType = NetworkPeerType.Client;
				player = new NetworkPlayer(1, address, localPort);
				Player.Broadcast("OnConnectedToServer");
			});
		}

		// The server's side of a connect that came on the game's link (after the id 0): the password against incomingPassword.
		public static void AnswerConnect(Stream stream, string address)
		{
			try
			{
				string password = new BinaryReader(stream).ReadString();
				BinaryWriter w = new BinaryWriter(stream);
				// Only the password is checked. The server never answers TooManyConnectedPlayers,
				// which Unity gives once maxConnections clients are connected.
				w.Write((int)(password == incomingPassword ? NetworkConnectionError.NoError : NetworkConnectionError.InvalidPassword));
				w.Write(address);
				w.Flush();
			}
			catch (IOException e)
			{
				Debug.Log("Network: a connect from " + address + " broke off: " + e.Message);
			}
		}

		public static void Disconnect() { Disconnect(200); }
		/// <summary>
		/// The timeout is ignored here. Unity waits up to that many milliseconds to notify the
		/// connected peers.
		/// </summary>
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
		/// <summary>
		/// This is always true here. In Unity, only the peer that allocated the view ID owns it.
		/// </summary>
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
