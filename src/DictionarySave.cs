/*
 * Wraps a Dictionary so that reading a missing or null key yields null instead of throwing, and
 * adds a deferred-removal list. MarkToRemove collects keys; RemoveAllMarked hands each one to a
 * callback and then empties the list.
 */
using System.Collections.Generic;

/// <summary>
/// This is a dictionary that always returns null if you request a non existing key.
/// </summary>
public class DictionarySave<T1, T2> where T2 : class
{
    private Dictionary<T1, T2> dic = new Dictionary<T1, T2>();
    private List<T1> toRemove = new List<T1>();

    public virtual T2 this[T1 _v]
    {
        get
        {
            // A null key would make the dictionary throw, so it is answered with null, as T2 is a
            // class.
            if (_v == null)
            {
                return default(T2);
            }
            T2 value;
            if (dic.TryGetValue(_v, out value))
            {
                return value;
            }
            return default(T2);
        }
        set
        {
            // Writing replaces any existing value for the key.
            dic[_v] = value;
        }
    }
    public Dictionary<T1, T2>.KeyCollection Keys { get { return dic.Keys; } }
    public Dictionary<T1, T2>.ValueCollection Values { get { return dic.Values; } }

    public bool ContainsKey(T1 _key)
    {
        return dic.ContainsKey(_key);
    }

    public void Remove(T1 _key)
    {
        dic.Remove(_key);
    }

    public void Clear()
    {
        dic.Clear();
    }

    public void MarkToRemove(T1 _v)
    {
        toRemove.Add(_v);
    }

    /// <summary>
    /// Takes nothing out of the dictionary itself; the callback receives each marked key, once for
    /// every time it was marked, and must remove the entries.
    /// </summary>
    public void RemoveAllMarked(DictionaryRemoveCallback _callback)
    {
        foreach (T1 key in toRemove)
        {
            _callback(key);
        }
        toRemove.Clear();
    }

    public int Count
    {
        get { return dic.Count; }
    }

    public delegate void DictionaryRemoveCallback(T1 _o);
}
