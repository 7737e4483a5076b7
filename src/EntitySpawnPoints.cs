using System.Collections.Generic;

/// <summary>
/// The blocks where a player may respawn (its placed spawn points).
/// </summary>
public class EntitySpawnPoints : List<Vector3i>
{
	public Vector3i[] GetCopy()
	{
		return ToArray();
	}

	public void Set(Vector3i[] _points)
	{
		Clear();
		AddRange(_points);
	}
}
