/*
 * Loads chunks from a remote server over a TCP connection instead of generating them. GetChunk
 * queues a chunk key and wakes a background thread that the constructor starts. That thread takes
 * one key at a time, sends a request, and reads back the block bytes plus three further arrays. It
 * then fills a newly allocated chunk and adds it to the world's chunk cache. Callers and the
 * thread share the pending-key queue under its list's SyncRoot lock, and Init must supply the
 * world before the first chunk arrives.
 */
using System.IO;
using System.Threading;
using UnityEngine;

public class ChunkProviderMCServer : ChunkProviderDisc
{
    /// <summary>
    /// Block bytes per chunk: 16 by 16 columns of 256 levels, which matches the x + z*16 + y*256
    /// index used when unpacking.
    /// </summary>
    const int _CHUNK_SIZE = 65536;

    System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient();
    System.Net.Sockets.NetworkStream networkStream;

    /// <summary>
    /// Auto-reset event: a Set that lands before the thread reaches WaitOne stays signalled, so a
    /// key queued between the count check and the wait still wakes the thread.
    /// </summary>
    AutoResetEvent chunkRequest = new AutoResetEvent(false);
    /// <summary>
    /// Pending keys in request order; the hash set half stops a key from being queued twice while
    /// it is still pending.
    /// </summary>
    HashSetList<long> chunksToRequest = new HashSetList<long>();
    /// <summary>
    /// Receive buffer for one chunk's block bytes, overwritten by the comm thread for every chunk
    /// it reads.
    /// </summary>
    public byte[] blocks = new byte[_CHUNK_SIZE];

    public ChunkProviderMCServer(string _server, int _port) : base(null, "level_mc_server", "mc_game")
    {
        // IPAddress.Parse takes only a literal IP address and throws on anything else, and Connect
        // throws if the server is unreachable, so construction fails before any thread starts.
        System.Net.IPEndPoint server = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(_server), _port);
        client.Connect(server);
        networkStream = client.GetStream();
        Thread commThread = ThreadMaster.Create("MCServerCommThread: " + client.Client.RemoteEndPoint, MCServerThread);
        commThread.Start(client);
    }

    public override bool IsConnected()
    {
        // TcpClient.Connected reports the socket state as of the last I/O operation, not a live
        // probe of the connection.
        return client.Connected;
    }

    public override bool Init(World _worldData)
    {
        // The comm thread adds finished chunks to world.ChunkCache, so this must run before any
        // requested chunk comes back.
        world = _worldData;
        return true;
    }

    void SendInt32(int num)
    {
        // Big-endian, most significant byte first: 258 goes out as 0, 0, 1, 2, and -1 goes out as
        // four 0xFF bytes.
        networkStream.WriteByte((byte)((num >> 24) & 0xFF));
        networkStream.WriteByte((byte)((num >> 16) & 0xFF));
        networkStream.WriteByte((byte)((num >> 8) & 0xFF));
        networkStream.WriteByte((byte)((num >> 0) & 0xFF));
    }

    void SendBlockUpdate(int x, int y, int z, int type)
    {
        // Block update message: opcode byte 2, then x, y, z and type as big-endian 32-bit
        // integers, 17 bytes in all.
        networkStream.WriteByte((byte)2);
        SendInt32(x);
        SendInt32(y);
        SendInt32(z);
        SendInt32(type);
    }

    public override void GetChunk(int _x, int _y)
    {
        // The comm thread takes the same lock, so checking and adding to both halves of the set
        // cannot interleave with a dequeue.
        lock (chunksToRequest.list.SyncRoot)
        {
            // The second argument goes into the key's Z part, which the comm thread reads back
            // with extractZ.
            long key = WorldChunkCache.makeKey(_x, _y);
            if (chunksToRequest.hashSet.Contains(key))
            {
                // Already pending, so no second request and no extra signal; once the thread has
                // dequeued a key, a later call queues it again.
                return;
            }
            chunksToRequest.Add(key);
        }
        chunkRequest.Set();
    }

    void MCServerThread(object o)
    {
        System.Net.Sockets.TcpClient client = (System.Net.Sockets.TcpClient)o;
        System.Net.Sockets.NetworkStream stream = client.GetStream();
        Debug.Log("Started MCServerCommThread (" + client.Client.RemoteEndPoint + ")");

        while (true)
        {
            long GetChunkKey;
            int count = 0;
            lock (chunksToRequest.list.SyncRoot)
            {
                count = chunksToRequest.list.Count;
            }
            if (count == 0)
            {
                // The count is read under the lock, but the wait happens outside it so that
                // GetChunk can still enqueue and signal.
                chunkRequest.WaitOne();
            }

            lock (chunksToRequest.list.SyncRoot)
            {
                // A wakeup can find the queue empty, for example from a signal left over after
                // this loop already took those keys without waiting; it then goes back to waiting.
                if (chunksToRequest.list.Count == 0)
                {
                    continue;
                }

                GetChunkKey = chunksToRequest.list[0];
                chunksToRequest.Remove(GetChunkKey);
            }

            Chunk c = null;
            // Chunk from the shared pool; its coordinates come from the dequeued key.
            c = Chunk.Cache.AllocSync(true);
            c.X = WorldChunkCache.extractX(GetChunkKey);
            c.Z = WorldChunkCache.extractZ(GetChunkKey);

            // Request message: opcode byte 1 then chunk X and Z. SendInt32 writes through the
            // networkStream field, which was obtained from this same client. Flush makes sure the
            // request is out before the blocking reads.
            stream.WriteByte((byte)1);
            SendInt32(c.X);
            SendInt32(c.Z);
            stream.Flush();

            int read = 0;
            // Read can return fewer bytes than asked for, so the loop runs until all 65536 are in.
            // A return of 0 means the peer closed the connection: the thread ends and no further
            // queued keys are served.
            while (read < _CHUNK_SIZE)
            {
                int n = stream.Read(blocks, read, _CHUNK_SIZE - read);
                if (n == 0)
                {
                    Debug.Log("MCServerCommThread: connection closed");
                    return;
                }
                read += n;
            }

            read = 0;
            // Each array receives exactly _halfSize bytes, in the order sky light, block light,
            // block data. All three must be consumed to keep the stream aligned for the next
            // chunk.
            SmartArray skyLightData = new SmartArray(4, 8, 4);
            while (read < skyLightData._halfSize)
            {
                int n = stream.Read(skyLightData._array, read, skyLightData._halfSize - read);
                if (n == 0)
                {
                    Debug.Log("MCServerCommThread: connection closed");
                    return;
                }
                read += n;
            }
            read = 0;
            SmartArray blockLightData = new SmartArray(4, 8, 4);
            while (read < blockLightData._halfSize)
            {
                int n = stream.Read(blockLightData._array, read, blockLightData._halfSize - read);
                if (n == 0)
                {
                    Debug.Log("MCServerCommThread: connection closed");
                    return;
                }
                read += n;
            }

            read = 0;
            SmartArray blockData = new SmartArray(4, 8, 4);
            while (read < blockData._halfSize)
            {
                int n = stream.Read(blockData._array, read, blockData._halfSize - read);
                if (n == 0)
                {
                    Debug.Log("MCServerCommThread: connection closed");
                    return;
                }
                read += n;
            }

            // Each column is unpacked top-down. Block (x, y, z) is byte x + z*16 + y*256 of the
            // buffer, so x=3, z=2, y=1 is byte 291. Its second value comes from blockData at the
            // same position.
            for (int x = 0; x < 16; x++)
            {
                for (int z = 0; z < 16; z++)
                {
                    bool bEncounteredSky = false;
                    for (int y = 255; y >= 0; y--)
                    {
                        BlockValue bv = new BlockValue().Set(blocks[x + (z * 16) + (y * 256)], blockData.get(x, y, z), 0, 0, 0);
                        c.SetBlockWithoutNotify(x, y, z, bv);

                        if (bEncounteredSky == false)
                        {
                            if (bv.type == 17 || bv.type == 81)
                            {
                                bEncounteredSky = true;
                            }
                        }
                        if (bEncounteredSky == false)
                        {
                            if (bv.type != 0 && bv.type != 18)
                            {
                                bEncounteredSky = true;
                            }
                        }
                    }
                }
            }

            // The chunk arrives filled, so it is not flagged for regeneration, and it is marked
            // modified.
            c.bNeedsRegeneration = false;
            c.isModified = true;

            lock (world.ChunkCache.GetSyncRoot())
            {
                // If the cache already holds a chunk at this key, the downloaded copy is dropped
                // with an error log and the loop moves on to the next key.
                if (world.ChunkCache.ContainsChunk(WorldChunkCache.makeKey(c.X, c.Z)))
                {
                    Debug.LogError("ChunkProviderMCServer: dropping chunk " + c + " as already tehre!");
                    continue;
                }
                world.ChunkCache.AddChunk(c);
            }
        }
    }

    public override void Cleanup()
    {
        // Closes the connection that both the send helpers and the comm thread use.
        client.Close();
    }
}
