/*
 * Fills the static EntityClass.list from an XML document, clearing it first so a reload replaces
 * every class. Each entityclass element's property children go into its DynamicProperties, and its
 * aitask children go into AITasks in document order. Any other children are skipped. The Class
 * property is required.
 */
using System;
using System.Xml;

/// <summary>
/// Builds EntityClass.list from entityclasses.xml: &lt;entityclass id name&gt; with &lt;property
/// name value&gt; entries (Class names the entity component type) and &lt;aitask priority name
/// [param1] [param2]&gt; entries whose names are TypeLookupTable tokens.
/// </summary>
public class EntityClassesFromXml
{
	public static void LoadEntityClasses(XmlFile _xmlFile)
	{
		XmlElement root = _xmlFile.XmlDoc.DocumentElement;
		if (root == null)
		{
			throw new Exception("No element <entityclasses> found!");
		}
		EntityClass.list.Clear();
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element || !node.Name.Equals("entityclass"))
			{
				continue;
			}
			XmlElement element = (XmlElement)node;
			EntityClass entityClass = new EntityClass();
			entityClass.id = int.Parse(element.GetAttribute("id"));
			entityClass.entityClassName = element.GetAttribute("name");
			entityClass.Properties = new DynamicProperties();
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				if (child.Name.Equals("property"))
				{
					entityClass.Properties.Add(child);
				}
				else if (child.Name.Equals("aitask"))
				{
					XmlElement task = (XmlElement)child;
					entityClass.AITasks.Add(new EntityClass.AITaskEntry { priority = int.Parse(task.GetAttribute("priority")), name = task.GetAttribute("name"), param1 = task.GetAttribute("param1"), param2 = task.GetAttribute("param2") });
				}
			}
			if (!entityClass.Properties.Values.ContainsKey("Class"))
			{
				throw new Exception("Entity class '" + entityClass.entityClassName + "' has no Class property");
			}
			// An unknown type name leaves classname null, and EntityFactory.CreateEntity rejects
			// such a class.
			entityClass.classname = Type.GetType(entityClass.Properties.Values["Class"]);
			entityClass.explosionData = new ExplosionData(entityClass.Properties);
			// A later class with the same id replaces the earlier one.
			EntityClass.list[entityClass.id] = entityClass;
		}
	}
}
