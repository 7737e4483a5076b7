/*
 * Builds one Block2 for each <material> element under the document root and fills its fields from
 * that element's <property> children. Each property name is looked up by reflection as a Block2
 * field, and its text is converted to the field's type.
 */
using System;
using System.Reflection;
using System.Xml;

/// <summary>
/// Builds the materials (Block2) of materials.xml: each &lt;material id&gt; holds &lt;property name
/// value&gt; entries named after Block2's fields (Hardness, IsSolid, StepSound, ...).
/// </summary>
public class MaterialsFromXml
{
	public static void CreateMaterials(XmlFile _xmlFile)
	{
		XmlElement root = _xmlFile.XmlDoc.DocumentElement;
		if (root == null)
		{
			throw new Exception("No element <materials> found!");
		}
		foreach (XmlNode node in root.ChildNodes)
		{
			// Comments, text and other element names are skipped.
			if (node.NodeType != XmlNodeType.Element || !node.Name.Equals("material"))
			{
				continue;
			}
			Block2 material = new Block2(((XmlElement)node).GetAttribute("id"));
			DynamicProperties properties = new DynamicProperties();
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.Name.Equals("property"))
				{
					properties.Add(child);
				}
			}
			foreach (string key in properties.Values.Keys)
			{
				// GetField(string) matches only public fields, case-sensitively; any other name
				// throws.
				FieldInfo field = typeof(Block2).GetField(key);
				if (field == null)
				{
					throw new Exception("Material '" + ((XmlElement)node).GetAttribute("id") + "': unknown property '" + key + "'");
				}
				string value = properties.Values[key];
				// StepSound and float fields use their own parsers; Convert.ChangeType handles the
				// rest.
				field.SetValue(material, field.FieldType == typeof(StepSound) ? StepSound.FromString(value) : (field.FieldType == typeof(float) ? GameUtils.ParseFloat(value) : Convert.ChangeType(value, field.FieldType)));
			}
		}
	}
}
