/*
 * Loads, edits and saves a named group of items stored as an XML file under the game's
 * Data/Config/Groups folder. FromXml turns each item element into a slot in a flat, row-major list
 * using the given column count, and ToXml writes that list back the same way. AddBlock and FromXml
 * grow the list with ItemValue.None padding, so empty slots are kept as placeholders. bDirty is
 * set by construction and AddBlock, and cleared after a load or a successful save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class GroupBlock
{
	public string name;
	public string filename;
	public bool bDirty;
	/// <summary>
	/// Flat slot list indexed row * col + column; unfilled slots hold ItemValue.None.
	/// </summary>
	public List<ItemValue> items = new List<ItemValue>();
    /// <summary>
    /// Column count used by ToXml to split a slot index back into col and row attributes.
    /// </summary>
    private int col;

	public GroupBlock(string _name, string _filename, int _col, int _row)
	{
		name = _name;
		filename = _filename;
		bDirty = true;
        col = _col;
	}
	public void AddBlock(ItemValue _itemValue, int _index)
	{
		// Pads with ItemValue.None so any index can be set directly, e.g. index 5 on an empty list
		// adds six slots and then fills slot 5.
		while (items.Count <= _index)
		{
            items.Add(ItemValue.None);
		}
		items[_index] = _itemValue;
		bDirty = true;
	}

	public static GroupBlock FromXml(string _filename, int _col, int _row)
	{
		XmlFile xmlFile = new XmlFile(GameUtils.GetGamePath("Data/Config/Groups"), _filename);
        XmlElement documentElement = xmlFile.XmlDoc.DocumentElement;
		if (!documentElement.HasAttribute("name"))
		{
			throw new Exception("Parsing block group xml, group has no name");
		}
		GroupBlock groupBlock = new GroupBlock(documentElement.GetAttribute("name"), _filename, _col, _row);
		// Next slot to fill; an item without a col attribute goes here, straight after the
		// previous item.
		int num = 0;
		foreach (XmlNode childNode in documentElement.ChildNodes)
		{
            ItemValue itemValue = ItemValue.None;
			XmlElement xmlElement = null;
			if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("item"))
			{
                xmlElement = (XmlElement)childNode;
				if (!xmlElement.HasAttribute("name"))
				{
					throw new Exception("Parsing block group '" + groupBlock.name + "' xml. '" + childNode.Name + "' with no name attribute found");
				}
                string _name = xmlElement.GetAttribute("name");
                itemValue = ItemClass.GetItem(_name);
			}
            // Non-item nodes and item elements whose lookup gives ItemValue.None leave num
            // unchanged and add no slot.
            if (!itemValue.Equals(ItemValue.None))
			{
                if (xmlElement.HasAttribute("col"))
                {
                    // _col must be nonzero when any item has a col attribute; e.g. _col=4,
                    // col="5", row="2" gives 5 % 4 = 1, plus 2 * 4, so slot 9, and a following
                    // item with no col goes to slot 10.
                    num = int.Parse(xmlElement.GetAttribute("col")) % _col;
                    if (xmlElement.HasAttribute("row"))
                    {
                        num += int.Parse(xmlElement.GetAttribute("row")) * _col;
                    }
                }
                while (groupBlock.items.Count <= num)
                {
                    groupBlock.items.Add(ItemValue.None);
                }
                groupBlock.items[num++] = itemValue;
			}
		}
		// The list now matches the file, so the freshly loaded group starts clean.
		groupBlock.bDirty = false;
		return groupBlock;
	}

	public void SaveToFile()
	{
		try
		{
            StreamWriter streamWriter = new StreamWriter(GameUtils.GetGamePath("Data/Config/Groups") + "/" + filename);
			streamWriter.WriteLine(ToXml());
			streamWriter.Close();
			// Only reached when writing succeeds; on an exception bDirty stays true and the error
			// is only logged.
			bDirty = false;
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.ToString());
		}
	}

	public string ToXml()
	{
		string text = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";
		text = text + "<group name=\"" + name + "\">\n";
		// Slot expected next if items were listed in sequence; col and row are written only when
		// there is a gap. E.g. items in slots 0, 1 and 5 with col=4 give the third one col="1"
		// row="1", which FromXml reads back to slot 5.
		int num = 0;
		for (int i = 0; i < items.Count; i++)
		{
            ItemValue itemValue = items[i];
            if (!itemValue.Equals(ItemValue.None))
			{
				text += "    <item ";
                string text2 = text;
                text = text2 + "name=\"" + ItemClass.list[items[i].type].GetItemName(items[i]) + "\"" + ((i != num) ? (" col=\"" + i % col + "\" row=\"" + i / col + "\"") : string.Empty) + "/>\n";
				num = i + 1;
			}
		}
		text += "</group>\n";
		return text;
	}
}
