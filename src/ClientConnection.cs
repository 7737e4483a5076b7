/*
 * Client side of a TCP link to the server. The constructor resolves the host name once and keeps
 * the first address, or keeps the name as given if the lookup fails. StartThreads connects, sends
 * the client id and starts a reader thread and a writer thread on the one network stream. Stop
 * closes the stream and socket and then lets the base class finish.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class ClientConnection : NetConnection
{
	protected TcpClient tcpClient;

	protected NetworkStream serverStream;

	protected string serverIp;

	protected int port;

	public ClientConnection(string _server, int _port, int _clientId, int _channel)
		: base(_clientId, _channel, true)
	{
		serverIp = _server;
		port = _port;
		try
		{
			IPAddress[] hostAddresses = Dns.GetHostAddresses(serverIp);
			if (hostAddresses.Length > 0)
			{
				serverIp = hostAddresses[0].ToString();
			}
		}
		catch (Exception ex)
		{
			Debug.LogWarning("Dns.GetHostAddresses: " + ex.Message);
		}
	}

	public override bool StartThreads()
	{
		try
		{
			tcpClient = new TcpClient();
			// IPAddress.Parse needs a literal address, so a name that did not resolve makes this
			// throw; the error is logged and false is returned.
			tcpClient.Connect(new IPEndPoint(IPAddress.Parse(serverIp), port));
			serverStream = tcpClient.GetStream();
			// The server's reader takes this first int as the client id, and treats id 0 as a
			// connect request rather than a normal link.
			NetworkUtils.writeInt(serverStream, ClientId);
			serverStream.Flush();
			Thread thread = ThreadMaster.Create("thread_CommReader: " + tcpClient.Client.RemoteEndPoint, mythread_CommReader);
			thread.Start(tcpClient.GetStream());
			Thread thread2 = ThreadMaster.Create("thread_CommWriter: " + tcpClient.Client.RemoteEndPoint, mythread_CommWriter);
			thread2.Start(tcpClient.GetStream());
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError("Socket Exception when connecting to " + serverIp + "/" + port + ": " + ex.Message);
		}
		return false;
	}

	protected void mythread_CommReader(object _stream)
	{
		// Once the base loop returns, the wrapper removes the thread from ThreadMaster by its
		// name.
		thread_CommReader(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	protected void mythread_CommWriter(object _stream)
	{
		thread_CommWriter(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	public override void Stop()
	{
		// The reader thread and the main thread may both stop the link.
		lock (this)
		{
			if (serverStream != null)
			{
				serverStream.Flush();
				Thread.Sleep(50);
				serverStream.Close();
				serverStream = null;
			}
			if (tcpClient != null)
			{
				tcpClient.Close();
				tcpClient = null;
			}
		}
		base.Stop();
	}
}
