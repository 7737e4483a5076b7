using System.Collections.Generic;

/// <summary>
/// The path search's nodes by their cell key (PathNode.ComputeHash).
/// </summary>
public class NodeMap
{
	private Dictionary<int, object> map = new Dictionary<int, object>();

	public object Lookup(int _key)
	{
		object value;
		return map.TryGetValue(_key, out value) ? value : null;
	}

	public void Add(int _key, object _value)
	{
		map[_key] = _value;
	}

	public void Clear()
	{
		map.Clear();
	}
}
