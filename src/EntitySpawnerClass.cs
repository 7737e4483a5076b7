using System.Collections.Generic;

/// <summary>
/// A spawner kind from spawning.xml: its name and its settings (such as EntityGroup).
/// </summary>
public class EntitySpawnerClass
{
	public static Dictionary<string, EntitySpawnerClass> list = new Dictionary<string, EntitySpawnerClass>();

	public string name;

	public DynamicProperties Properties = new DynamicProperties();
}
