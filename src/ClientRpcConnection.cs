/*
 * Sends queued byte buffers to one NetworkPlayer as Unity RPCs from a queued main-thread task,
 * while reader and writer threads started in the constructor work on their own memory streams.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public class ClientRpcConnection : RpcConnection
{
	private NetworkPlayer nwPlayer;

	public ClientRpcConnection(NetworkView _rpcNetworkView, int _clientId, int _channel, NetworkPlayer _networkPlayer, RpcConnection.SingleTaskHandler _addSingleTask) : base(_rpcNetworkView, _clientId, _channel, _addSingleTask)
	{
		this.nwPlayer = _networkPlayer;
		Thread thread = ThreadMaster.Create("thread_CommReader: ConnectionToClient=" + _clientId + ", channel=" + _channel, new ParameterizedThreadStart(mythread_CommReader));
		// A MemoryStream built over this array starts empty at length 0 but cannot grow past the 3
		// MiB array.
		MemoryStream data = new MemoryStream(new byte[3145728]);
		data.SetLength(0L);
		thread.Start(data);
		Thread thread2 = ThreadMaster.Create("thread_CommWriter: ConnectionToClient=" + _clientId + ", channel=" + _channel, new ParameterizedThreadStart(mythread_CommWriter));
		MemoryStream data2 = new MemoryStream(new byte[3145728]);
		data2.SetLength(0L);
		thread2.Start(data2);
	}

	protected void mythread_CommReader(object _stream)
	{
		thread_CommReader(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	protected void mythread_CommWriter(object _stream)
	{
		thread_CommWriter(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	protected void callRPC()
	{
		if (this.StopRequested)
		{
			return;
		}
		int num = 0;
		lock (this.bufsToSend)
		{
			while (this.bufsToSend.Count > 0)
			{
				// Channel 1 sends everything that is queued; other channels stop once the bytes
				// sent in this call exceed 3000, so the buffer that crosses the limit still goes.
				// Example: three 1200-byte buffers reach 3600 and end the call.
				bool flag = this.channel == 1;
				if (flag)
				{
					this.rpcNetworkView.RPC("RPC_RawData_Ch1", this.nwPlayer, new object[]
					{
						this.ClientId,
						this.bufsToSend.Dequeue()
					});
				}
				else
				{
					byte[] array = this.bufsToSend.Dequeue();
					this.rpcNetworkView.RPC("RPC_RawData_Ch2", this.nwPlayer, new object[]
					{
						this.ClientId,
						array
					});
					num += array.Length;
					bool flag2 = num > 3000;
					if (flag2)
					{
						break;
					}
				}
			}
		}
	}

	protected override void addToMainThread()
	{
		// Rather than calling RPC here, this queues callRPC as a task through AddSingleTask.
		this.AddSingleTask(new SingleTask(this.callRPC));
	}
}
