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

	/// <summary>
	/// The selected box: an object under a category's object of the scene.
	/// </summary>
	public UnityEngine.Transform selected;

	/// <summary>
	/// A click on a box of a category selects it (true: the click is used up).
	/// </summary>
	public bool Select(WorldRayHitInfo _hitInfo)
	{
		UnityEngine.Transform t = _hitInfo.transform;
		if (t == null || t.parent == null || !this.categories.ContainsKey(t.parent.name))
		{
			return false;
		}
		this.selected = t;
		return true;
	}

	/// <summary>
	/// In the editor, Escape lets go of the selected box.
	/// </summary>
	public void CheckKeys(GameManager _gameManager)
	{
		if (this.selected != null && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
		{
			this.selected = null;
		}
	}
}
