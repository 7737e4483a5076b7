/*
 * Caches chunks in memory up to a fixed count and backs them with region files in two folders: a
 * load folder read at start, and a save folder that grows as chunks are written. Saving happens in
 * two steps. SaveChunk serializes a chunk into a pooled memory stream on the calling thread and
 * queues it by key, and a low-priority background thread then takes queued streams one at a time,
 * compresses them and writes them out. The queue, the bSaving flag and saveSignal are shared by
 * both sides, and GetChunk and WaitSaveDone poll them so no chunk is loaded while it is still
 * being written. Cleanup must run to stop the thread, which first drains the queue.
 */
using System;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using UnityEngine;


public class RegionFileCache : WorldChunkCache
{
    public const string cChunkFileExt = ".ttc";
    /// <summary>
    /// Created in the constructor as RegionFileAccessMultipleChunks and used for every read, write
    /// and removal.
    /// </summary>
    private RegionFileAccessAbstract regionAccess;

    /// <summary>
    /// Keys in the order they were added; the first one is evicted when the cache overflows.
    /// </summary>
    private List<long> chunkOrderForRemove = new List<long>();
    /// <summary>
    /// Keys found in the load folder at construction; this set shrinks only when a load from that
    /// folder fails.
    /// </summary>
    private HashSet<long> preloadAvailableChunks = new HashSet<long>();
    /// <summary>
    /// Keys found in the save folder plus those the save thread has written. It has its own lock
    /// because both threads touch it.
    /// </summary>
    private HashSet<long> availableChunks = new HashSet<long>();
    /// <summary>
    /// Serialized chunks waiting for the save thread; a later save of the same key replaces the
    /// queued stream.
    /// </summary>
    private Dictionary<long, PooledMemoryStream> chunksToBeSaved = new Dictionary<long, PooledMemoryStream>();
    /// <summary>
    /// Wakes the save thread. It is set after each queued save, by MakePersistent and by Cleanup.
    /// </summary>
    private AutoResetEvent saveSignal = new AutoResetEvent(false);
    /// <summary>
    /// Shared serialization buffer sized for four bytes per cell of one block layer.
    /// </summary>
    private byte[] tempSaveBuf = new byte[ChunkBlockStore.GetSaveBufferSize()];
    private byte[] tempToZipBuf = new byte[4096];
    private byte[] tempFromZipBuf = new byte[4096];
    private MemoryPooledObject<PooledMemoryStream> pooledMemoryStreams = new MemoryPooledObject<PooledMemoryStream>(40);

    private string loadDirectory, saveDirectory;
    private int chunksMaxInCache;
    private volatile bool runSaveThread;
    private Thread saveThread;
    /// <summary>
    /// True from the moment a stream is taken off the queue until it has been written or has
    /// failed, so waiters can see a save that is in progress but no longer queued.
    /// </summary>
    private volatile bool bSaving;
    private bool bSaveOnChunkDrop;
    
    public RegionFileCache(string _loadDirectory, string _saveDirectory, int _maxChunksInCache, bool _bSaveOnChunkDrop)
    {
        regionAccess = new RegionFileAccessMultipleChunks();
        bSaveOnChunkDrop = _bSaveOnChunkDrop;

        this.loadDirectory = _loadDirectory;
        this.regionAccess.ReadDirectory(_loadDirectory, preloadAvailableChunks);
        this.saveDirectory = _saveDirectory;
        this.regionAccess.ReadDirectory(_saveDirectory, availableChunks);
        chunksMaxInCache = _maxChunksInCache;
        // The flag must be true before the thread starts; otherwise the loop would find it false
        // with an empty queue and exit at once.
        runSaveThread = true;
        saveThread = ThreadMaster.Create("thread_SaveChunks", this.runSaveChunk);
        saveThread.Priority = System.Threading.ThreadPriority.Lowest;
        saveThread.Start();
    }

    public void Cleanup() {
        // The flag is cleared and the thread woken so it can drain the queue and leave its loop.
        // Join waits for that before the region access is closed.
        runSaveThread = false;
        saveSignal.Set();
        saveThread.Join();
        regionAccess.Close();
    }

    private void runSaveChunk() {
        try
        {
            // Keeps running after shutdown until the queue is empty, so chunks already queued are
            // still written.
            while (this.runSaveThread || chunksToBeSaved.Count > 0)
            {
                // Blocks only while running with nothing queued; after shutdown it never waits.
                if (this.runSaveThread && chunksToBeSaved.Count == 0)
                    saveSignal.WaitOne();

                PooledMemoryStream pms = null;
                long key = 0;
                lock (chunksToBeSaved)
                {
                    // Takes whichever key the dictionary enumerates first, so queued chunks are
                    // written in no particular order.
                    if (chunksToBeSaved.Count > 0)
                    {
                        using (Dictionary<long, PooledMemoryStream>.KeyCollection.Enumerator keysInSlots = chunksToBeSaved.Keys.GetEnumerator())
                        {
                            keysInSlots.MoveNext();
                            key = keysInSlots.Current;
                            pms = chunksToBeSaved[key];
                            // bSaving is set before the key is removed and inside the same lock,
                            // so GetChunk never sees the chunk as neither queued nor being saved.
                            bSaving = true;
                            chunksToBeSaved.Remove(key);
                        }
                    }
                }
                if (pms == null)
                    continue; // may happen if the collection is empty

                int chunkX = WorldChunkCache.extractX(key);
                int chunkZ = WorldChunkCache.extractZ(key);

                try
                {
                    // Copy header (magic number and version)
                    Stream outStrm = regionAccess.GetOutputStream(saveDirectory, chunkX, chunkZ);
                    // loadChunk reads these eight bytes uncompressed before opening its zip
                    // stream, so they must go out before compression starts.
                    byte[] version = new byte[8];
                    pms.Read(version, 0, version.Length);
                    outStrm.Write(version, 0, version.Length);
                    // Add compressing stream
                    ZipOutputStream strmDeflate = new ZipOutputStream(outStrm);
                    // Compression level 3 on SharpZipLib's 0-9 scale; the entry is named after the
                    // chunk coordinates.
                    strmDeflate.SetLevel(3);
                    ZipEntry entry = new ZipEntry("" + chunkX + "/" + chunkZ);
                    strmDeflate.PutNextEntry(entry);

                    StreamUtils.Copy(pms, strmDeflate, tempToZipBuf);
                    // Without ownership, Close does not close outStrm, which is closed separately
                    // right after.
                    strmDeflate.IsStreamOwner = false;
                    strmDeflate.Close();
                    outStrm.Close();

                    lock (availableChunks)
                    {
                        // Only after a successful write does the key become loadable from the save
                        // folder.
                        availableChunks.Add(makeKey(chunkX, chunkZ));
                    }
                }
                catch (Exception e)
                {
                    // A chunk that can't be written is logged and lost; the thread goes on with
                    // the others.
                    Debug.LogError("ERROR: " + e);
                }
                // The stream goes back to the pool whether the write succeeded or not.
                pooledMemoryStreams.FreeSync(pms);
                bSaving = false;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("ERROR: " + e);
        }
        Debug.Log("Exited thread_SaveChunks");
        ThreadMaster.Remove(Thread.CurrentThread.Name);
    }
    /// <summary>
    /// Get chunk either from disk, from memory or the preloaded ones
    /// </summary>
    /// <returns>The Chunk or null in case it doesn't exist</returns>
    /// <param name="_key">Chunk key.</param>
    public override Chunk GetChunk(System.Int64 _key) {
        Chunk chunk = null;
        // A chunk already in memory is returned without touching disk.
        lock (GetSyncRoot()) {
            if (base.ContainsChunk(_key))
                chunk = base.GetChunk(_key);
        }

        // A chunk not in memory but still queued for saving is loaded from disk once written.
        bool bQueued = chunk == null;
        // Polls every 5 ms while the key is queued or any save is running, because bSaving is not
        // tied to a key. A dead save thread ends the wait.
        while (bQueued)
        {
            lock (chunksToBeSaved)	// check if the chunk was saved too early
                bQueued = (chunksToBeSaved.ContainsKey(_key) || bSaving) && saveThread.IsAlive;
            if (bQueued)
                Thread.Sleep(5);
        }
        
        if (chunk == null) {
            // The save folder is checked before the load folder, so a saved copy takes precedence
            // over the original. A key whose load fails is dropped from its set so it is not tried
            // again.
            if(containsChunkIngame(_key))
            {
                chunk = loadChunk(this.saveDirectory, _key);
                if (chunk == null)
                {
                    lock (availableChunks)
                    {
                        availableChunks.Remove(_key);
                    }
                }
            }
            else if (containsChunkPreload(_key))
            {
                chunk = loadChunk(this.loadDirectory, _key);
                if (chunk == null)
                {
                    preloadAvailableChunks.Remove(_key);
                }
            }
        }
        return chunk;
    }

    /// <summary>
    /// Adds the chunk to the ChunkProvider
    /// </summary>
    /// <param name="_chunk">Chunk.</param>
    public override void AddChunk(Chunk _chunk)
    {
        // A disposed chunk goes straight back to the pool and is never cached.
        if (_chunk.IsDisposed)
        {
            Chunk.ChunkPoolManager.FreeSync(_chunk);
            return;
        }
        lock (GetSyncRoot())
        {
            base.AddChunk(_chunk);
            chunkOrderForRemove.Add(makeKey(_chunk.X, _chunk.Z));
        }

        // potentially remove chunks
        if (chunkOrderForRemove.Count > chunksMaxInCache)
        {
            long removeKey;
            Chunk removeChunk;
            lock (GetSyncRoot())
            {
                removeKey = chunkOrderForRemove[0];
                removeChunk = base.GetChunk(removeKey);
            }

            // Save chunk only if it was changed 
            if (bSaveOnChunkDrop && removeChunk.NeedsSaving)
            {
                while (!SaveChunk(removeChunk) && this.saveDirectory != null)
                    Thread.Sleep(10);
            }
            RemoveChunk(removeKey);
            // The evicted chunk is freed only after it has been serialized into its own stream, so
            // the queued save does not depend on it.
            Chunk.ChunkPoolManager.FreeSync(removeChunk);
        }
    }

    public override bool ContainsChunk(System.Int64 key)
    {
        lock (GetSyncRoot()) {
            if (base.ContainsChunk(key))
                return true;
        }
        // A chunk on disk in either folder also counts, even though it is not loaded here.
        return containsChunkIngame(key) || containsChunkPreload(key);
    }

    public override void RemoveChunk(System.Int64 key)
    {
        lock (GetSyncRoot())
        {
            if (base.ContainsChunk(key))
            {
                base.RemoveChunk(key);
				// Keeps the eviction list in step so a removed key is never picked for eviction.
				chunkOrderForRemove.Remove(key);
            }
        }           
    }

    public void MakePersistent(WorldChunkCache _mainCache, bool _bSaveEvenIfUnchanged)
    {
        // Chunks are gathered under the cache locks and saved after those locks are released,
        // since a save may wait for a pooled stream.
        List<Chunk> listChunksToSave = new List<Chunk>();
        lock (GetSyncRoot())
        {
            foreach (Chunk c in this.chunks.Values)
            {
                if (!c.IsDisposed && (c.NeedsSaving || _bSaveEvenIfUnchanged))
                {
                    listChunksToSave.Add(c);
                }
            }
        }
        // The main cache is optional; its chunks are gathered under its own lock.
        if (_mainCache != null)
        {
            lock (_mainCache.GetSyncRoot()) {
                foreach (Chunk c in _mainCache.GetChunkArray())
                {
                    if (!c.IsDisposed && (c.NeedsSaving || _bSaveEvenIfUnchanged))
                    {
                        listChunksToSave.Add(c);
                    }
                }
            }
        }
        // While all pooled streams wait for the save thread, the next chunk waits for one.
        for (int i = 0; i < listChunksToSave.Count; i++)
        {
            while (!SaveChunk(listChunksToSave[i]) && this.saveDirectory != null)
                Thread.Sleep(10);
        }
        // A final signal makes sure the save thread wakes for everything just queued.
        saveSignal.Set();
    }

    public void WaitSaveDone()
    {
		MicroStopwatch msw = new MicroStopwatch ();
		// Read without the lock and used only for the log line.
		int chunksToSave = chunksToBeSaved.Count;
        int currentChunksToSave = 0;
		do
		{
            lock (chunksToBeSaved) {
                // A chunk taken off the queue but still being written counts as one, so the wait
                // ends only after the last write finishes.
                currentChunksToSave = chunksToBeSaved.Count + (bSaving ? 1 : 0);
            }
            Thread.Sleep(20);
		} while (currentChunksToSave > 0);
		Debug.Log ("Saving " + chunksToSave + " of chunks took " + msw.ElapsedMilliseconds + "ms)");
    }

    private bool containsChunkPreload(long _chunkKey)
    {
        return this.preloadAvailableChunks.Contains(_chunkKey);
    }

    private bool containsChunkIngame(long _chunkKey)
    {
        lock (availableChunks)
        {
            return this.availableChunks.Contains(_chunkKey);
        }
    }

    /// <returns>the chunk, if it could be loaded from disk, otherwise writes an error and returns null</returns>
    private Chunk loadChunk(string folder, Int64 _chunkKey)
    {
        // Nothing is loaded when no load folder was given, whichever folder is asked for.
        if (this.loadDirectory == null)
            return null;

        int chunkX = WorldChunkCache.extractX(_chunkKey);
        int chunkZ = WorldChunkCache.extractZ(_chunkKey);
        Stream stream = null;
        try
        {
            stream = this.regionAccess.GetInputStream(folder, chunkX, chunkZ);
            // A missing entry gives null without logging or removal.
            if (stream == null)
                return null;

            // Check header
            BinaryReader reader = new BinaryReader(stream);
            // The header must be 't', 't', 'c', 0 followed by a 32-bit version, matching what
            // SaveChunk writes.
            if (reader.ReadByte() != 't' || reader.ReadByte() != 't' || reader.ReadByte() != 'c' || reader.ReadByte() != 0)
            {
                throw new Exception("Wrong chunk header!");
            }
            UInt32 version = reader.ReadUInt32();

            // Get chunk data from zip.
            ZipInputStream strmInflate = new ZipInputStream(stream);

            // Only the first zip entry is read, and its data is inflated fully into memory before
            // the chunk parses it.
            ZipEntry entry = strmInflate.GetNextEntry();
            MemoryStream tmpStream = new MemoryStream();
            StreamUtils.Copy(strmInflate, tmpStream, tempFromZipBuf);
            tmpStream.Position = 0;
            reader = new BinaryReader(tmpStream);

            Chunk chunk = Chunk.ChunkPoolManager.AllocSync(true);
            chunk.load(reader, version);
            // A loaded chunk is marked as needing a save, so eviction or MakePersistent writes it
            // to the save folder even if it has not changed.
            chunk.needsSaving = true;
            stream.Close();
            return chunk;
        }
        catch (Exception e)
        {
            Debug.LogError("EXCEPTION: In load chunk (chunkX=" + chunkX + " chunkZ=" + chunkZ + "):" + e.Message + "\nStackTrace: " + e.StackTrace);
            if (stream != null)
                stream.Close();
        }
        // Reached only after a failed load: the unreadable entry is removed from the folder so
        // later lookups do not hit it again.
        try
        {
            regionAccess.Remove(folder, chunkX, chunkZ);
        }
        catch (Exception e)
        {
            Debug.LogError("In remove chunk (chunkX=" + chunkX + " chunkZ=" + chunkZ + "):" + e.Message);
        }
        return null;
    }

    public virtual bool SaveChunk(Chunk _chunk)
    {
        if (this.saveDirectory == null)
            return false;
        // AllocSync can return null when no stream is free; the caller then sees false and
        // retries.
        PooledMemoryStream pms = pooledMemoryStreams.AllocSync(true);
        try
        {
            if (pms == null)
                return false;
            BinaryWriter writer = new BinaryWriter(pms);
            writer.Write((byte)'t'); writer.Write((byte)'t'); writer.Write((byte)'c'); writer.Write((byte)0);
            writer.Write(Chunk.MAX_VERSION);
            _chunk.save(writer, this.tempSaveBuf);
            // Rewound so the save thread reads from the header onward.
            pms.Position = 0;
            lock (chunksToBeSaved)
            {
                // The indexer replaces any stream already queued for this key.
                chunksToBeSaved[makeKey(_chunk.X, _chunk.Z)] = pms;
            }
            saveSignal.Set();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("In SaveChunk (chunkX=" + _chunk.X + " chunkZ=" + _chunk.Z + "): " + e.Message + "\nStackTrace: " + e.StackTrace);
        }
        // On failure the stream is handed back to the pool; on success it belongs to the save
        // thread.
        pooledMemoryStreams.FreeSync(pms);
        return false;
    }
        
    /// <summary>
    /// Gets the keys for all stored chunks associated with the current game
    /// </summary>
    /// <returns>list with all keys (chunkX, chunkZ coordinates can be extracted from them)</returns>
    public long[] GetAllChunkKeys()
    {
        // A hash set drops keys that appear in both folders.
        HashSet<long> lstKeys = new HashSet<long>();
        foreach (long lKey in preloadAvailableChunks)
            lstKeys.Add(lKey);
        lock (availableChunks) {
            foreach (long lKey in availableChunks)
                lstKeys.Add(lKey);
        }
        long[] cArr = new long[lstKeys.Count];
        lstKeys.CopyTo(cArr);

        return cArr;
    }

    public override void Clear()
    {
        base.Clear();
    }
};
