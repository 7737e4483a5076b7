/*
 * Keeps the loaded chunks in one dictionary guarded by syncRoot, and the chunk callbacks in a list
 * guarded by its own lock. Adding and removing a chunk changes the dictionary under syncRoot, then
 * tells each callback from a copy of the list after that lock is released.
 */
using System.Collections.Generic;

/// <summary>
/// The loaded chunks by key. Callers lock GetSyncRoot() around compound steps; the key packs the
/// chunk's x into the low and z into the high 32 bits.
/// </summary>
public class WorldChunkCache
{
    protected Dictionary<long, Chunk> chunks = new Dictionary<long, Chunk>();
    private List<IChunkCallback> callbacks = new List<IChunkCallback>();
    private object syncRoot = new object();

    public static long makeKey(int _x, int _z)
    {
        // x goes through uint so a negative x fills only the low 32 bits and not the z bits: x =
        // -1, z = 2 gives 0x00000002FFFFFFFF, and the extract methods turn that back into -1 and
        // 2.
        return ((long)_z << 32) | (uint)_x;
    }

    public static int extractX(long _key)
    {
        return (int)_key;
    }

    public static int extractZ(long _key)
    {
        return (int)(_key >> 32);
    }

    public object GetSyncRoot()
    {
        return syncRoot;
    }

    public void AddChunkCallback(IChunkCallback _callback)
    {
        lock (callbacks)
            callbacks.Add(_callback);
    }

    public virtual Chunk GetChunk(long _key)
    {
        Chunk c;
        lock (syncRoot)
            return chunks.TryGetValue(_key, out c) ? c : null;
    }

    public Chunk GetChunk(int _x, int _z)
    {
        return GetChunk(makeKey(_x, _z));
    }

    /// <summary>
    /// Looks the key up here only, never on disk.
    /// </summary>
    public Chunk GetChunkSync(long _key)
    {
        Chunk c;
        lock (syncRoot)
            return chunks.TryGetValue(_key, out c) ? c : null;
    }

    public Chunk[] GetChunkArray()
    {
        lock (syncRoot)
        {
            Chunk[] arr = new Chunk[chunks.Count];
            chunks.Values.CopyTo(arr, 0);
            return arr;
        }
    }

    public virtual void AddChunk(Chunk _chunk)
    {
        // An existing chunk at the same coordinates is replaced without an OnChunkRemoved call.
        lock (syncRoot)
            chunks[makeKey(_chunk.X, _chunk.Z)] = _chunk;
        // The callbacks run on a copy of the list, so one that registers another callback does not
        // change the loop. They also run outside syncRoot, so other threads can reach the cache
        // meanwhile.
        foreach (IChunkCallback cb in getCallbacks())
            cb.OnChunkAdded(_chunk);
    }

    public virtual bool ContainsChunk(long _key)
    {
        lock (syncRoot)
            return chunks.ContainsKey(_key);
    }

    public virtual void RemoveChunk(long _key)
    {
        Chunk c;
        lock (syncRoot)
        {
            // A key that is not present returns at once, and no callback is told.
            if (!chunks.TryGetValue(_key, out c))
                return;
            chunks.Remove(_key);
        }
        foreach (IChunkCallback cb in getCallbacks())
            cb.OnChunkRemoved(c);
    }

    public virtual void Clear()
    {
        // Unlike RemoveChunk, this tells no callback about the chunks it drops.
        lock (syncRoot)
            chunks.Clear();
    }

    public int Count()
    {
        lock (syncRoot)
            return chunks.Count;
    }

    private IChunkCallback[] getCallbacks()
    {
        lock (callbacks)
            return callbacks.ToArray();
    }
}
