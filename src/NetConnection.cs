using System;using System.IO;using ICSharpCode.SharpZipLib.Core;using ICSharpCode.SharpZipLib.Zip;using UnityEngine;
public class NetConnection {

    /// <summary>
    /// Volatile because reader, writer and main threads all poll it.
    /// </summary>
    public volatile bool StopRequested;

    public int ClientId;	// clientId
	public long LastSentLength;		// sendStreamLength

	protected int estimatedSendStreamSize;
	protected System.IO.Stream readerStream;
	protected System.IO.Stream writerStream;

	protected bool bStreamIsBlocking;
	protected int channel;

	protected System.Collections.Generic.List<NetPackage> sendQueue = new System.Collections.Generic.List<NetPackage>();
	// The writer swaps sendQueue for another list, so the queue is locked through this object.
	protected readonly object sendQueueLock = new object();
	protected System.Collections.Generic.List<NetPackage> receivedPackages = new System.Collections.Generic.List<NetPackage>();
	protected System.Threading.AutoResetEvent writerThreadWaitHandle = new System.Threading.AutoResetEvent(false);

    public NetConnection(int _clientId, int _channel, bool _bStreamIsBlocking)
    {
        ClientId = _clientId;
        channel = _channel;
        bStreamIsBlocking = _bStreamIsBlocking;
    }

    public virtual bool StartThreads()
    {
        return true;
    }

    // Note: client and server write/read threads need to be closed individually, so no closing in here
    public virtual void Stop() {
        StopRequested = true;
        // Wakes a writer blocked in WaitOne so it can see the stop flag.
        writerThreadWaitHandle.Set();
    }

    public NetPackage[] TakeReceivedPackages()
    {
        // get all received packages as a new array
        lock (receivedPackages)
        {
            NetPackage[] packages = new NetPackage[receivedPackages.Count];
            receivedPackages.CopyTo(packages);
            receivedPackages.Clear();
            return packages;
        }
    }

    // buffer send package
    public virtual void EnqueuePackage(NetPackage _package)
    {
        // buffer package
        lock (sendQueueLock) {
            sendQueue.Add(_package);
			// Only an estimate, reset to zero when the writer takes the queue.
			estimatedSendStreamSize += _package.GetSizeInBytes();
        }
    }

	public virtual void EnqueuePackage(System.Collections.Generic.List<NetPackage> _packages)
	{
		// buffer package
		lock (sendQueueLock) {
			sendQueue.AddRange(_packages);
			foreach (NetPackage _package in _packages) {
				estimatedSendStreamSize += _package.GetSizeInBytes();
			}
		}
	}

    // send all buffered packages
    // will be called by main thread
    public virtual void WakeWriterIfQueued() {
        lock (sendQueueLock)
        {
            if (sendQueue.Count > 0)
            {
                // tell writer thread to wake up and send packages
                writerThreadWaitHandle.Set();
            }
        }
    }

	public virtual int GetEstimatedSendSize() {
		return estimatedSendStreamSize;
	}

	// To be overwritten by clients for sending directly received raw data to server
	public virtual void AppendIncomingData(byte[] _data) {
	}

	protected void thread_CommReader(object _stream) {
        readerStream = (Stream)_stream;
        Debug.Log("Started thread_CommReader (" + System.Threading.Thread.CurrentThread.Name + ")" );
		byte[] buf = new byte[4096];
		// Frames larger than 1 MiB are rejected below.
		byte[] receiveBuf = new byte[1048576];

		try {
		    while (!StopRequested)	{
                if (!bStreamIsBlocking) {
                    System.Threading.Thread.Sleep(10);
                    // Non-blocking streams are polled every 10 ms until data exists.
                    if (readerStream.Length == 0)
                        continue;
                }

                int receivingSize;
                bool isZipped;
                int clientPackageCount;

                lock (readerStream)
                {
                    // First packages are header:
                    receivingSize = NetworkUtils.readInt(readerStream);
                    isZipped = NetworkUtils.readInt(readerStream) == 1;
                    clientPackageCount = NetworkUtils.readInt(readerStream);

                    if (receivingSize < 0 || receivingSize > receiveBuf.Length)
                        throw new IOException("Invalid incoming data size: " + receivingSize);

                    // Leaves the lock and loops; any payload bytes declared with a zero count are
                    // not consumed.
                    if (clientPackageCount == 0) continue;

                    int offset = 0;
                    // Read may return fewer bytes than asked, so keep reading until the whole
                    // frame is in.
                    while (offset < receivingSize)
                    {
                        int read = readerStream.Read(receiveBuf, offset, receivingSize - offset);
                        // A link closed within a frame ends the reader instead of reading nothing forever.
                        if (read <= 0)
                            throw new IOException("Connection closed within a frame");
                        offset += read;
                    }

                    onReaderStreamFinished();
                }

			    // Read received buffer into a memory stream
			    Stream memStream = new MemoryStream(receiveBuf, 0, receivingSize);

			    if (isZipped)
			    {
			        // Decompress the received buffer into a new memory stream
			        ZipInputStream s = new ZipInputStream(memStream); // uses inflating under the hood, even though called ZipInputStream
			        s.GetNextEntry();
			        MemoryStream uncompressedStream = new MemoryStream();
			        StreamUtils.Copy(s, uncompressedStream, buf);
			        uncompressedStream.Position = 0;
			        // The outer memory stream must survive closing the zip reader.
			        s.IsStreamOwner = false;
			        s.Close();
					memStream = uncompressedStream;
			    }

			    BinaryReader stream = new BinaryReader(memStream);
			    // The header's package count, not the byte length, decides how many packages are
			    // parsed.
			    while (clientPackageCount-- > 0)
			    {
			        NetPacketType packageId = NetPackage.ReadPacketId(stream);
			        NetPackage package = NetPackage.CreatePacket(packageId);
			        package.SetChannel(channel);
			        package.Read(stream);

			        // Subclasses return false to handle a package themselves instead of queueing
			        // it.
			        if (onPackageReceived(packageId, package))
			        {
			            lock (receivedPackages)
			            {
			                receivedPackages.Add(package);
			            }
			        }
			    }
			}
		}
		catch (Exception e) {
			Debug.Log ("ERROR in thread_CommReader: " + e.Message);
			Debug.Log ("StackTrace: " + e.StackTrace);
            // Any read error stops the whole connection, which also wakes the writer.
            Stop();
		}

        readerStream.Close();
        Debug.Log("Exited thread_CommReader(" + System.Threading.Thread.CurrentThread.Name + ")");
	}

	protected void thread_CommWriter(object _stream) {
        writerStream = (Stream)_stream;
        Debug.Log("Started thread_CommWriter (" + System.Threading.Thread.CurrentThread.Name + ")");
        byte[] buf = new byte[4096];
        
        System.Collections.Generic.List<NetPackage> lastProcessedPackages = new System.Collections.Generic.List<NetPackage>();
        try
        {
            while (!StopRequested)
            {
                int bufferedPackages = 0;
                // Peek the count under the lock, then sleep without holding it so enqueuers are
                // not blocked.
                lock (sendQueueLock) {
                    bufferedPackages = sendQueue.Count;
                }
                
                // Sleep thread until signaled
                if (bufferedPackages == 0)  
                    writerThreadWaitHandle.WaitOne();

                // Swapping lists lets producers keep enqueuing while this batch is serialized
                // outside the lock.
                lock (sendQueueLock)
                {
                    // Swap write/read queue
                    System.Collections.Generic.List<NetPackage> backupPackages = lastProcessedPackages;
                    lastProcessedPackages = sendQueue;
                    sendQueue = backupPackages;

                    sendQueue.Clear();
					estimatedSendStreamSize = 0;
                }
                
                if (lastProcessedPackages.Count == 0)  
                    continue;
               
                MemoryStream memStream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(memStream);


                int numPackages = 0;
                // Write packages into memory buffer
                foreach (NetPackage package in lastProcessedPackages) {
                    package.Write(writer);
                    numPackages++;
                }
                lastProcessedPackages.Clear();

                // prepare stream
                memStream.Position = 0;

                // Batches over 500 bytes are compressed; smaller ones are sent raw with flag 0.
                bool compressBuffer = memStream.Length > 500;
                Stream childStream = memStream;

                // if buffer is large, compress it
                if (compressBuffer)
                {
                    // create a new memory stream, and use Deflater on it
                    MemoryStream compressedStream = new MemoryStream();
                    ZipOutputStream s = new ZipOutputStream(compressedStream); // uses Deflate under the hood, even though called ZipOutputStream
                    ZipEntry entry = new ZipEntry("dummy name"); // Required by ZipStrean, but unused
                    s.PutNextEntry(entry);
                    StreamUtils.Copy(memStream, s, buf);
                    // Closing must leave compressedStream open so its length and content can be
                    // read.
                    s.IsStreamOwner = false;
                    s.Close();
                    compressedStream.Position = 0;
                    childStream = compressedStream;

                }

                LastSentLength = childStream.Length;



                // header contains:
                //  4 bytes for declaring expected incoming bytes
                //  4 bytes for whether the data is compressed
                //  4 bytes for declaring packages contained in write
                NetworkUtils.writeInt(writerStream, (int)childStream.Length);
                NetworkUtils.writeInt(writerStream, compressBuffer ? 1 : 0);
                NetworkUtils.writeInt(writerStream, numPackages);
                StreamUtils.Copy(childStream, writerStream, buf);

                // Runs after the whole frame has been written, so subclasses can forward it as one
                // unit.
                onWriterStreamFinished();
            }
        }
        catch (Exception e)
        {
            Debug.Log ("Error in thread_CommWriter: " + e.Message);
            Debug.Log ("Stack Trace: " + e.StackTrace);
            Stop();
        }

        writerStream.Close();
        Debug.Log("Exited thread_CommWriter(" + System.Threading.Thread.CurrentThread.Name + ")");
    }

    protected virtual void onWriterStreamFinished() {
    }

    protected virtual void onReaderStreamFinished() {
    }

    protected virtual bool onPackageReceived(NetPacketType _packageId, NetPackage _package)
    {
        return true;
    }
       
}
