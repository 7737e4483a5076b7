/*
 * Server-side RPC connection: StartThreads runs the base reader and writer loops on their own
 * threads, each over an empty memory stream, and removes each thread from ThreadMaster when its
 * loop returns. Each written frame schedules callRPC through AddSingleTask, which sends every
 * queued buffer to the server over the channel's RPC.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Threading;

public class ServerRpcConnection : RpcConnection{
	public ServerRpcConnection(NetworkView _rpcNetworkView, int _clientId, int _channel, RpcConnection.SingleTaskHandler _addSingleTask)
        : base(_rpcNetworkView, _clientId, _channel, _addSingleTask)
    {
	}

	public override bool StartThreads() {
		System.Threading.Thread readerThread = ThreadMaster.Create("thread_CommReader: Server", new ParameterizedThreadStart(mythread_CommReader));
        // The stream wraps a fixed 3 MiB array, so it cannot grow past that size; SetLength(0)
        // makes it start empty.
        Stream readerStream = new MemoryStream(new byte[3*1024*1024]);
        readerStream.SetLength(0);
        readerThread.Start(readerStream);
        
        Thread writeThread = ThreadMaster.Create("thread_CommWriter: Server", new ParameterizedThreadStart(mythread_CommWriter));
        Stream writerStream = new MemoryStream(new byte[3*1024*1024]);
        writerStream.SetLength(0);
        writeThread.Start(writerStream);
		return true;
	}

	protected void mythread_CommReader(object _stream) {
		thread_CommReader (_stream);
		ThreadMaster.Remove (Thread.CurrentThread.Name);
	}

	protected void mythread_CommWriter(object _stream) {
		thread_CommWriter (_stream);
		ThreadMaster.Remove (Thread.CurrentThread.Name);
	}

	protected void callRPC()
	{
        lock (bufsToSend)
        {
		    while (bufsToSend.Count > 0)
		    {
                // Channel 1 uses the Ch1 RPC name, and any other channel uses the Ch2 name.
                if (channel == 1)
                    rpcNetworkView.RPC("RPC_RawData_Ch1", RPCMode.Server, ClientId, bufsToSend.Dequeue());
                else
                    rpcNetworkView.RPC("RPC_RawData_Ch2", RPCMode.Server, ClientId, bufsToSend.Dequeue());
            }
        }
	}

	protected override void addToMainThread() {
        AddSingleTask (callRPC);
	}
	
	public override void Stop ()
	{
		base.Stop ();
	}
}
