/*
 * Keeps each value both in a dictionary by key and in a list, and Add, Remove and Clear change
 * both together.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A dictionary that also keeps its values in a list.
/// </summary>
public class DictionaryList<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
{
    public Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();
    public List<TValue> list = new List<TValue>();

    public Dictionary<TKey, TValue>.ValueCollection Values { get { return dict.Values; } }

    public int Count { get { return dict.Count; } }

    public void Add(TKey _key, TValue _value)
    {
        // Removing first means adding an existing key replaces its value instead of throwing, and
        // the list does not keep the old value.
        Remove(_key);
        dict.Add(_key, _value);
        list.Add(_value);
    }

    public void Remove(TKey _key)
    {
        TValue v;
        if (dict.TryGetValue(_key, out v))
        {
            dict.Remove(_key);
            list.Remove(v);
        }
    }

    public void Clear()
    {
        dict.Clear();
        list.Clear();
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        // Enumeration walks the dictionary's pairs, not the list's order.
        return dict.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
