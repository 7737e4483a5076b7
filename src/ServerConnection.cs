/*
 * Server side of one accepted TCP client on a given channel. The constructor records the client's
 * endpoint and starts a reader thread and a writer thread on the client's stream. They run at
 * raised priority on channel 1 and at lowest priority otherwise. The reader first reads the client
 * id. Id 0 is answered as a connect request and the link is stopped. An id that the
 * ConnectionManager rejects closes the link. Any other id enters the shared reading loop.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class ServerConnection : NetConnection
{
	private NetServer server;

	/// <summary>The client's end of the link: its address is the client's NetworkPlayer.ipAddress.</summary>
	public IPEndPoint remoteEndPoint;

	public ServerConnection(int _channel, NetServer _server, TcpClient _tcpClient)
		: base(0, _channel, true)
	{
		server = _server;
		remoteEndPoint = (IPEndPoint)_tcpClient.Client.RemoteEndPoint;
		Thread thread = ThreadMaster.Create("thread_CommReader: " + _tcpClient.Client.RemoteEndPoint, mythread_CommReader);
		thread.Priority = ((channel == 1) ? System.Threading.ThreadPriority.AboveNormal : System.Threading.ThreadPriority.Lowest);
		thread.Start(_tcpClient.GetStream());
		Thread thread2 = ThreadMaster.Create("thread_CommWriter: " + _tcpClient.Client.RemoteEndPoint, mythread_CommWriter);
		thread2.Priority = ((channel == 1) ? System.Threading.ThreadPriority.AboveNormal : System.Threading.ThreadPriority.Lowest);
		thread2.Start(_tcpClient.GetStream());
	}

	protected void mythread_CommReader(object _stream)
	{
		Stream stream = (Stream)_stream;
		ClientId = NetworkUtils.readInt(stream);
		if (ClientId == 0)
		{
			// The engine's connect (Network.Connect) asks for the password on a link of its own,
			// which the writer closes once stopped.
			Network.AnswerConnect(stream, remoteEndPoint.Address.ToString());
			Stop();
			return;
		}
		// Registration must succeed before the loop starts, so packets are read only once this
		// connection is attached to its client id and channel.
		if (!SingletonMonoBehaviour<ConnectionManager>.Instance.SetNetConnection(ClientId, channel, this))
		{
			Debug.Log("Closing connection with unknown client id: " + ClientId);
			stream.Close();
			Stop();
			return;
		}
		thread_CommReader(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	protected void mythread_CommWriter(object _stream)
	{
		thread_CommWriter(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}
}
