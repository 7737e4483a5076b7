using System;
using System.Collections.Generic;

/// <summary>
/// One kind of entity from entityclasses.xml: the component class to create, its properties, blast
/// settings and AI tasks (by their TypeLookupTable tokens, in priority order).
/// </summary>
public class EntityClass
{
	public struct AITaskEntry
	{
		public int priority;

		public string name;

		public string param1;

		public string param2;
	}

	public static Dictionary<int, EntityClass> list = new Dictionary<int, EntityClass>();

	public int id;

	public string entityClassName;

	public Type classname;

	public DynamicProperties Properties;

	public ExplosionData explosionData;

	public List<AITaskEntry> AITasks = new List<AITaskEntry>();

	/// <summary>
	/// The id of the class with that name, or -1.
	/// </summary>
	public static int FromString(string _name)
	{
		foreach (EntityClass entityClass in list.Values)
		{
			if (entityClass.entityClassName == _name)
			{
				return entityClass.id;
			}
		}
		return -1;
	}
}
