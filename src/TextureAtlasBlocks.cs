using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// A block atlas layer: its textures and, from the atlas xml, one &lt;uv id x y w h [blockw]
/// [blockh] [material] [color="r,g,b"]&gt; per texture id. With no xml (missing art) the layer has
/// no rectangles.
/// </summary>
public class TextureAtlasBlocks : TextureAtlas
{
	public bool LoadTextureAtlas(XmlFile _xmlFile, Texture2D _diffuse, Texture2D _normal, Texture2D _cracks)
	{
		diffuseTexture = _diffuse;
		normalTexture = _normal;
		maskTexture = _cracks;
		XmlElement root = _xmlFile.XmlDoc.DocumentElement;
		if (root == null)
		{
			return false;
		}
		int count = 0;
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType == XmlNodeType.Element && node.Name.Equals("uv"))
			{
				count = Math.Max(count, int.Parse(((XmlElement)node).GetAttribute("id")) + 1);
			}
		}
		uvMapping = new UVRectWidthHeight[count];
		for (int i = 0; i < count; i++)
		{
			uvMapping[i] = UVRectWidthHeight.Empty;
		}
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element || !node.Name.Equals("uv"))
			{
				continue;
			}
			XmlElement e = (XmlElement)node;
			UVRectWidthHeight uv = new UVRectWidthHeight(new Rect(GameUtils.ParseFloat(e.GetAttribute("x")), GameUtils.ParseFloat(e.GetAttribute("y")), GameUtils.ParseFloat(e.GetAttribute("w")), GameUtils.ParseFloat(e.GetAttribute("h"))), e.HasAttribute("blockw") ? int.Parse(e.GetAttribute("blockw")) : 1, e.HasAttribute("blockh") ? int.Parse(e.GetAttribute("blockh")) : 1);
			if (e.HasAttribute("material"))
			{
				uv.material = Block2.GetBlockByName(e.GetAttribute("material"));
			}
			if (e.HasAttribute("color"))
			{
				Vector3 c = GameUtils.ParseVector3(e.GetAttribute("color"));
				uv.color = new Color(c.x, c.y, c.z);
			}
			uvMapping[int.Parse(e.GetAttribute("id"))] = uv;
		}
		return true;
	}
}
