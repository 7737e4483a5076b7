/*
 * Builds the item table in two passes: first one ItemBlock per non-air block, taking the block's
 * id, properties and name, then the items.xml entries, which go through ItemClass.Register.
 * Properties are only stored here; they are parsed when ItemClass.LateInitAll calls Init.
 */
using System;
using System.Xml;

/// <summary>
/// Fills ItemClass.list: one item per registered block, then the items of items.xml, each
/// &lt;item id name&gt; with &lt;property name value&gt; entries (Class names an ItemClass subclass).
/// </summary>
public class ItemsFromXml
{
	public static void CreateItemsFromBlocks()
	{
		for (int i = 0; i < Block.MaxBlocks; i++)
		{
			Block block = Block.Blocks[i];
			// Air slots keep whatever the list already holds there.
			if (block is BlockAir)
			{
				continue;
			}
			ItemClass itemClass = new ItemBlock();
			itemClass.itemID = i;
			itemClass.Properties = block.Properties;
			itemClass.SetBlock();
			itemClass.setItemName(block.GetBlockName());
			// Block items are stored directly, not through Register, so ItemClass.GetItem finds
			// them through Block.FindBlock.
			ItemClass.list[i] = itemClass;
		}
	}

	public static void CreateItems(XmlFile _xmlFile)
	{
		XmlElement root = _xmlFile.XmlDoc.DocumentElement;
		if (root == null)
		{
			throw new Exception("No element <items> found!");
		}
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element || !node.Name.Equals("item"))
			{
				continue;
			}
			XmlElement element = (XmlElement)node;
			string name = element.GetAttribute("name");
			int id;
			// Only ids from Block.MaxBlocks to BlockCount - 1 pass, so an items.xml entry never
			// replaces a block's item.
			if (!int.TryParse(element.GetAttribute("id"), out id) || id < Block.MaxBlocks || id >= Block.BlockCount)
			{
				throw new Exception("Item '" + name + "' needs an id from " + Block.MaxBlocks + " to " + (Block.BlockCount - 1));
			}
			DynamicProperties properties = new DynamicProperties();
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.Name.Equals("property"))
				{
					properties.Add(child);
				}
			}
			// Class must name a type that Type.GetType can find, that has a parameterless
			// constructor and that derives from ItemClass; otherwise this throws.
			ItemClass itemClass = properties.Values.ContainsKey("Class") ? (ItemClass)Activator.CreateInstance(Type.GetType(properties.Values["Class"], true)) : new ItemClass();
			itemClass.itemID = id;
			itemClass.Properties = properties;
			ItemClass.Register(itemClass, name);
		}
	}
}
