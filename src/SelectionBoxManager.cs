using System.Collections.Generic;

/// <summary>
/// Keeps the scene's selection categories by name.
/// </summary>
public class SelectionBoxManager : SingletonMonoBehaviour<SelectionBoxManager>
{
	private readonly Dictionary<string, SelectionCategory> categories = new Dictionary<string, SelectionCategory>();

	public Dictionary<string, SelectionCategory> GetCategories()
	{
		return this.categories;
	}
}
