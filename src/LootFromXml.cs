/*
 * Reads each lootcontainer element into a new LootContainer, checks its id against
 * LootContainer.lootList, reads its count, sounds and item entries, then calls Init. Entries are
 * parsed recursively, so groups may hold groups. Names resolve through ItemClass.GetItem, so items
 * and blocks must be registered first.
 */
using System;
using System.Xml;

/// <summary>
/// Builds the loot tables of loot.xml: &lt;lootcontainer id count="min,max" [soundopen] [soundclose]
/// [destroy_on_close]&gt; with &lt;item name [count="min,max"] [prob]&gt; entries; an item without a
/// name is a group whose own items all come together when it is drawn.
/// </summary>
public class LootFromXml
{
	public static void LoadLootContainers(XmlFile _xmlFile)
	{
		XmlElement root = _xmlFile.XmlDoc.DocumentElement;
		if (root == null)
		{
			throw new Exception("No element <lootcontainers> found!");
		}
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element || !node.Name.Equals("lootcontainer"))
			{
				continue;
			}
			XmlElement element = (XmlElement)node;
			LootContainer lootContainer = new LootContainer();
			if (!int.TryParse(element.GetAttribute("id"), out lootContainer.Id) || lootContainer.Id < 0 || lootContainer.Id >= LootContainer.lootList.Length)
			{
				throw new Exception("Loot container needs an id from 0 to " + (LootContainer.lootList.Length - 1));
			}
			parseCount(element, out lootContainer.minCount, out lootContainer.maxCount);
			lootContainer.soundOpen = element.GetAttribute("soundopen");
			lootContainer.soundClose = element.GetAttribute("soundclose");
			// Only the exact text true sets this; any other value or a missing attribute leaves it
			// false.
			lootContainer.bDestroyOnClose = element.GetAttribute("destroy_on_close").Equals("true");
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.Name.Equals("item"))
				{
					lootContainer.itemsToSpawn.Add(parseItem(lootContainer.Id, (XmlElement)child));
				}
			}
			lootContainer.Init();
		}
	}

	private static LootContainer.ItemCountProb parseItem(int _id, XmlElement _item)
	{
		int min, max;
		parseCount(_item, out min, out max);
		float prob = _item.HasAttribute("prob") ? GameUtils.ParseFloat(_item.GetAttribute("prob")) : 1f;
		if (!_item.HasAttribute("name"))
		{
			// A group carries ItemValue.None as its item; its count and prob are read the same way
			// as for a named item.
			LootContainer.ItemCountProb group = new LootContainer.ItemCountProb(ItemValue.None, min, max, prob);
			foreach (XmlNode child in _item.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.Name.Equals("item"))
				{
					group.subItems.Add(parseItem(_id, (XmlElement)child));
				}
			}
			return group;
		}
		ItemValue itemValue = ItemClass.GetItem(_item.GetAttribute("name"));
		// An unknown name stops loading with an exception that names the container and the item.
		if (itemValue.Equals(ItemValue.None))
		{
			throw new Exception("Loot container " + _id + ": item '" + _item.GetAttribute("name") + "' not found!");
		}
		return new LootContainer.ItemCountProb(itemValue, min, max, prob);
	}

	private static void parseCount(XmlElement _element, out int _min, out int _max)
	{
		// count holds either min,max or a single number: 3 gives 3 and 3, and 2,5 gives 2 and 5;
		// with 1,2,3 the middle part is ignored, giving 1 and 3. Any part that is not a number
		// makes int.Parse throw.
		string[] count = (_element.HasAttribute("count") ? _element.GetAttribute("count") : "1").Split(',');
		_min = int.Parse(count[0]);
		_max = int.Parse(count[count.Length - 1]);
	}
}
