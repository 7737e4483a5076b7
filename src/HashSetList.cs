using System.Collections.Generic;

/// <summary>
/// A list in insertion order with a set beside it for fast lookups.
/// </summary>
public class HashSetList<T>
{
    public HashSet<T> hashSet = new HashSet<T>();
    public SyncList list = new SyncList();

    public void Add(T _item)
    {
        if (hashSet.Add(_item))
            list.Add(_item);
    }

    public void Remove(T _item)
    {
        if (hashSet.Remove(_item))
            list.Remove(_item);
    }

    public void Clear()
    {
        hashSet.Clear();
        list.Clear();
    }

    /// <summary>
    /// A list whose SyncRoot callers can lock.
    /// </summary>
    public class SyncList : List<T>
    {
        public object SyncRoot { get { return ((System.Collections.ICollection)this).SyncRoot; } }
    }
}
