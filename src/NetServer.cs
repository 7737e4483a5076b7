/*
 * Accepts TCP clients for the game server. The constructor picks the bind address, starts a
 * listener on the given port and hands it, the connection list and a factory to a background
 * thread running ListenForClients. That thread blocks on each accept, wraps the socket in a
 * ServerConnection and adds it to clientConnections under the list's lock. Disconnect sets the
 * shared finish flag and stops the listeners to end the loop, and RemoveDisconnectedClients prunes
 * connections whose StopRequested is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

// class for listening to incoming connections
public class NetServer
{
	// structure for storing connection info
	private struct ListenerArgs {
		/// <summary>
		/// Bundles the listener, the target list and the factory so the thread start can pass them
		/// as its single object argument.
		/// </summary>
		public TcpListener tcpListener;
		public System.Collections.Generic.List<NetConnection> clientConnections;
		public NetServer.CreateConnectionDelegate createNetConnection;

		public ListenerArgs(TcpListener _tcpListener, System.Collections.Generic.List<NetConnection> _clientConnections, NetServer.CreateConnectionDelegate _createNetConnection) {
			tcpListener = _tcpListener;
			clientConnections = _clientConnections;
			createNetConnection = _createNetConnection;
		}
	};

	private delegate NetConnection CreateConnectionDelegate(NetServer _server, TcpClient _tcpClient);

	// sockets
	TcpListener tcpListener = null;
    TcpListener secondListener = null;

	// finish variable for threads
	bool bFinish = false;
    INetConnectionCallbacks playerConnectedCallback;

	/// <summary>
	/// The listener thread fills this list while it holds the list's lock, so other code touching
	/// the list must take the same lock.
	/// </summary>
	public readonly System.Collections.Generic.List<NetConnection> clientConnections;
	public readonly System.Collections.Generic.List<NetConnection> clientConnections2;

	public NetServer(int _port, INetConnectionCallbacks _playerConnectedCallback)
	{
		clientConnections = new System.Collections.Generic.List<NetConnection> ();
		clientConnections2 = new System.Collections.Generic.List<NetConnection>();

        playerConnectedCallback = _playerConnectedCallback;
		
		// resolve local ip
		string serverIP = GamePrefs.GetString(EnumGamePrefs.ServerIP);
		IPAddress ip = IPAddress.Any;
		// A null or empty setting keeps IPAddress.Any; a malformed one makes IPAddress.Parse throw
		// out of the constructor.
		if (serverIP != null && !serverIP.IsEmpty())
			ip = IPAddress.Parse(serverIP);

		// Started here, so a port in use fails on the caller's thread.
		tcpListener = new TcpListener(ip, _port);
		tcpListener.Start();
        secondListener = null;
		ThreadMaster.Create("thread_ListenForClients", ListenForClients).Start(new ListenerArgs(tcpListener, clientConnections, (s, c) => new ServerConnection(1, s, c)));
    }

	public INetConnectionCallbacks GetPlayerConnectedCallback() {
		return playerConnectedCallback;
	}
	
	public void Disconnect()
	{
		// Stopping the listener makes the blocking AcceptTcpClient throw; the loop logs the error,
		// then sees bFinish set and exits.
		bFinish = true;
        if (tcpListener != null)
            tcpListener.Stop();
        if(secondListener != null)
            secondListener.Stop();

		// Give other threads a chance to dc
		Thread.Sleep(50);
	}

    public void RemoveDisconnectedClients(System.Collections.Generic.List<NetConnection> _connectionsList) {
        System.Collections.Generic.List<NetConnection> disconnectedConnections = null;
        // Stopped connections are gathered first because removing from a list during foreach would
        // throw; with none stopped, nothing is allocated or removed.
        foreach (NetConnection it in _connectionsList)
            if (it.StopRequested) {
                if (disconnectedConnections == null)
                    disconnectedConnections = new System.Collections.Generic.List<NetConnection>();
                disconnectedConnections.Add(it);
            }

        if (disconnectedConnections != null) {
            // clean up client structures
            foreach (NetConnection disconnectedConnection in disconnectedConnections) {
                _connectionsList.Remove(disconnectedConnection);
            }
        }
    }

	// Thread for accepting new clients from a certain endpoint
	void ListenForClients (object _listenerArgs)
	{
		ListenerArgs _listenerLogic = (ListenerArgs) _listenerArgs;

		TcpListener listener = _listenerLogic.tcpListener;
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        UnityEngine.Debug.Log("Started thread_ListenForClients on port " + port);

		listener.Start ();
		System.Collections.Generic.List<NetConnection> clientConnections = _listenerLogic.clientConnections;
		
		while (!bFinish)
		{
			try {

				System.Threading.Thread.Sleep(10);

				// accept blocking
				TcpClient client = listener.AcceptTcpClient();  // Blocking
				lock (clientConnections) {
					NetConnection clientConnection = _listenerLogic.createNetConnection(this, client);
                    UnityEngine.Debug.Log("Added connetion " + clientConnection);
                    clientConnections.Add(clientConnection);
				}

			} catch (Exception e) {
				UnityEngine.Debug.Log ("Error in thread_ListenForClients: " + e.Message);
                UnityEngine.Debug.Log ("Stack Trace: " + e.StackTrace);
			}
		}

		UnityEngine.Debug.Log("Exited thread_ListenForClients on port " + port);
	}
}
