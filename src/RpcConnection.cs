/*
 * Connection over memory streams that RPC fills and drains. Incoming raw data is appended to the
 * end of the reader stream while the reader thread consumes it from the current position. Each
 * finished writer frame is copied into bufsToSend for the addToMainThread hook to deliver.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class RpcConnection : NetConnection {
    public delegate void SingleTaskHandler(SingleTask _singleTask);

    protected NetworkView rpcNetworkView;

	protected Queue<byte[]> bufsToSend = new Queue<byte[]>();
	protected byte[] buffer = new byte[4096];

    public SingleTaskHandler AddSingleTask;

    public RpcConnection (NetworkView _rpcNetworkView, int _clientId, int _channel, RpcConnection.SingleTaskHandler _addSingleTask)
        : base(_clientId, _channel, false)
    {
        rpcNetworkView = _rpcNetworkView;
        AddSingleTask = _addSingleTask;
    }

    // To be overwritten by clients for sending directly received raw data to server
	public override void AppendIncomingData(byte[] _data) {
		if (StopRequested)
			return;

		lock (readerStream) {
			if (readerStream.Length == readerStream.Position)
			{
				readerStream.SetLength(0);
			}

			// Appends at the end, then restores the read position so the reader resumes where it
			// stopped; the lock keeps this from interleaving with a frame read.
			long pos = readerStream.Position;
			readerStream.Seek(0, SeekOrigin.End);
			readerStream.Write(_data, 0, _data.Length);
			readerStream.Seek(pos, SeekOrigin.Begin);
		}
	}

	// Send queued packages
	protected virtual void addToMainThread() {
	}

    protected override void onWriterStreamFinished() {
        lock (bufsToSend)
        {
            bufsToSend.Enqueue(((MemoryStream)writerStream).ToArray());
            addToMainThread();
            // Emptied after copying so the next frame starts at zero length.
            writerStream.SetLength(0);
        }
    }
	
	protected override void onReaderStreamFinished()
	{
		// Overwrite old data that already has been read
		if(readerStream.Position == readerStream.Length)
		{
			readerStream.SetLength(0);
		}
	}
}
