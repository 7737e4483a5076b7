/// <summary>
/// The prefabs placed while editing a world; ActivePrefab is the one being moved.
/// </summary>
public class DynamicPrefabDecorator
{
	public Prefab ActivePrefab;
}
