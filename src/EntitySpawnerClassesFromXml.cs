/*
 * Builds spawner kinds from an XML document into EntitySpawnerClass.list, replacing its contents.
 * Each entityspawner element gathers its property children into DynamicProperties. An EntityGroup
 * value that names no loaded group throws, so LoadEntityGroups must have run before this.
 */
using System;
using System.Xml;

/// <summary>
/// Fills EntitySpawnerClass.list from &lt;entityspawner name&gt; elements with &lt;property name
/// value&gt; entries; an EntityGroup property must name a loaded group.
/// </summary>
public class EntitySpawnerClassesFromXml
{
	public static void LoadEntitySpawnerClasses(XmlDocument _xmlDoc)
	{
		XmlElement root = _xmlDoc.DocumentElement;
		if (root == null)
		{
			throw new Exception("No element <spawning> found!");
		}
		// Cleared first, so spawner kinds removed from the document do not linger after a reload.
		EntitySpawnerClass.list.Clear();
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element || !node.Name.Equals("entityspawner"))
			{
				continue;
			}
			EntitySpawnerClass spawnerClass = new EntitySpawnerClass();
			spawnerClass.name = ((XmlElement)node).GetAttribute("name");
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.Name.Equals("property"))
				{
					spawnerClass.Properties.Add(child);
				}
			}
			if (spawnerClass.Properties.Values.ContainsKey("EntityGroup") && !EntityGroups.list.ContainsKey(spawnerClass.Properties.Values["EntityGroup"]))
			{
				throw new Exception("Entity spawner '" + spawnerClass.name + "': entity group '" + spawnerClass.Properties.Values["EntityGroup"] + "' not found!");
			}
			// A repeated spawner name replaces the earlier kind.
			EntitySpawnerClass.list[spawnerClass.name] = spawnerClass;
		}
	}
}
