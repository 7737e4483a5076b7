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

	/// <summary>Takes the points over; null (a package without points) means none.</summary>
	public void Set(Vector3i[] _points)
	{
		Clear();
		if (_points != null)
			AddRange(_points);
	}
}
