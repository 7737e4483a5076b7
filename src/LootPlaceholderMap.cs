using System.Collections.Generic;

/// <summary>
/// Placeholder block ids of the loot data and the block ids they stand for.
/// </summary>
public class LootPlaceholderMap
{
	private Dictionary<int, int> placeholders = new Dictionary<int, int>();

	public void Clear()
	{
		placeholders.Clear();
	}
}
