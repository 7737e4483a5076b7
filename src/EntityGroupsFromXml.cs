/*
 * Loads entity groups from an XML document into the shared EntityGroups.list, replacing what it
 * held. Each entitygroup element becomes a list of entity class ids with draw weights, and other
 * nodes are skipped. Spawner classes check their group names against this list, so this must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Fills EntityGroups.list from &lt;entitygroup name&gt; elements holding &lt;entity name [prob]&gt;
/// entries that name entity classes.
/// </summary>
public class EntityGroupsFromXml
{
	public static void LoadEntityGroups(XmlDocument _xmlDoc)
	{
		XmlElement root = _xmlDoc.DocumentElement;
		if (root == null)
		{
			throw new Exception("No element <entitygroups> found!");
		}
		// Cleared before filling, so a reload drops groups the document no longer has.
		EntityGroups.list.Clear();
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element || !node.Name.Equals("entitygroup"))
			{
				continue;
			}
			string groupName = ((XmlElement)node).GetAttribute("name");
			List<SEntityClassAndProb> group = new List<SEntityClassAndProb>();
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element || !child.Name.Equals("entity"))
				{
					continue;
				}
				XmlElement entity = (XmlElement)child;
				SEntityClassAndProb entry;
				entry.entityClassId = EntityClass.FromString(entity.GetAttribute("name"));
				// A negative id means no class has that name, and the whole load stops.
				if (entry.entityClassId < 0)
				{
					throw new Exception("Entity group '" + groupName + "': entity class '" + entity.GetAttribute("name") + "' not found!");
				}
				// Without a prob attribute the weight is 1. For example, weights 1 and 3 make
				// EntitySpawner.pick draw the second entry three times in four.
				entry.prob = entity.HasAttribute("prob") ? GameUtils.ParseFloat(entity.GetAttribute("prob")) : 1f;
				group.Add(entry);
			}
			// A repeated group name overwrites the earlier group.
			EntityGroups.list[groupName] = group;
		}
	}
}
