using System.Collections.Generic;

/// <summary>
/// A thread-safe pool that hands out at most _maxCount objects at a time; freed objects are Reset
/// and reused.
/// </summary>
public class MemoryPooledObject<T> where T : class, IMemoryPoolableObject, new()
{
    private Stack<T> free = new Stack<T>();
    private int maxCount;
    private int inUse;

    public MemoryPooledObject(int _maxCount)
    {
        maxCount = _maxCount;
    }

    /// <summary>
    /// Returns null when _maxCount objects are out, or when nothing is free and _bCreate is false.
    /// </summary>
    public T AllocSync(bool _bCreate)
    {
        lock (free)
        {
            if (inUse >= maxCount)
                return null;
            T t = free.Count > 0 ? free.Pop() : (_bCreate ? new T() : null);
            if (t != null)
                inUse++;
            return t;
        }
    }

    public void FreeSync(T _t)
    {
        if (_t == null)
            return;
        _t.Reset();
        lock (free)
        {
            inUse--;
            free.Push(_t);
        }
    }
}
