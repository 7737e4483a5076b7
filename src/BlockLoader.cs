using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// Builds the blocks of blocks.xml. Each &lt;block id name&gt; holds &lt;property name value [param1]&gt;
/// entries and &lt;drop [event] name [count="min,max"] [prob]&gt; entries. Class names the block's
/// class by its DefaultClassFactory token; without it the block is a plain Block.
/// </summary>
public class BlockLoader
{
	public static void CreateBlocks(XmlFile _xmlFile)
	{
		XmlElement root = _xmlFile.XmlDoc.DocumentElement;
		if (root == null)
		{
			// DocumentElement is null only when the document has no root element.
			throw new Exception("No element <blocks> found!");
		}
		DefaultClassFactory factory = new DefaultClassFactory();
		foreach (XmlNode node in root.ChildNodes)
		{
			// Only <block> elements are read; text, comments and other elements are skipped.
			if (node.NodeType == XmlNodeType.Element && node.Name.Equals("block"))
			{
				createBlock(factory, (XmlElement)node);
			}
		}
	}

	private static void createBlock(DefaultClassFactory _factory, XmlElement _element)
	{
		string name = _element.GetAttribute("name");
		int id;
		// The id must parse and lie from 1 to MaxBlocks - 1; 0 and anything at or above MaxBlocks
		// are refused.
		if (!int.TryParse(_element.GetAttribute("id"), out id) || id <= 0 || id >= Block.MaxBlocks)
		{
			throw new Exception("Block '" + name + "' needs an id from 1 to " + (Block.MaxBlocks - 1));
		}
		DynamicProperties properties = new DynamicProperties();
		foreach (XmlNode child in _element.ChildNodes)
		{
			if (child.NodeType == XmlNodeType.Element && child.Name.Equals("property"))
			{
				properties.Add(child);
			}
		}
		Block block = new Block();
		if (properties.Values.ContainsKey("Class"))
		{
			// A block with a Class token takes the factory's instance; without one, the plain
			// Block above stays.
			block = (Block)_factory.CreateInstance(properties.Values["Class"]);
			if (block == null)
			{
				throw new Exception("Block '" + name + "': class '" + properties.Values["Class"] + "' not found!");
			}
		}
		// Blocks cannot be picked up unless they say so.
		if (!properties.Values.ContainsKey("CanPickup"))
		{
			properties.Values["CanPickup"] = "false";
		}
		block.BlockId = id;
		block.Properties = properties;
		block.SetBlockName(name);
		// A block without a Material property gets the "air" material.
		string material = properties.Values.ContainsKey("Material") ? properties.Values["Material"] : "air";
		block.Material = Block2.GetBlockByName(material);
		if (block.Material == null)
		{
			throw new Exception("Block '" + name + "': material '" + material + "' not found!");
		}
		// Bit 1 is always set; 2 is solid, 4 transparent, 8 opaque. A solid, opaque,
		// non-transparent material gives 1|2|8 = 11.
		block.Flags = 1 | (block.Material.IsSolid ? 2 : 0) | (block.Material.IsTransparent ? 4 : 0) | (block.Material.IsOpaque ? 8 : 0);
		if (properties.Values.ContainsKey("Shape"))
		{
			// Passing true makes GetType throw when no type named "BlockShape" plus the value
			// exists.
			block.Shape = (BlockShape)Activator.CreateInstance(Type.GetType("BlockShape" + properties.Values["Shape"], true));
			block.Shape.Init(block);
		}
		if (properties.Values.ContainsKey("Mesh"))
		{
			// Mesh names a static field "<Mesh>Index" on AtlasRegistry and sets it on the current
			// shape. It comes after Shape, so it applies to the shape just made, and Init runs
			// again with the new index.
			block.Shape.MeshIndex = (int)typeof(AtlasRegistry).GetField(properties.Values["Mesh"] + "Index").GetValue(null);
			block.Shape.Init(block);
		}
		block.RenderInfo = properties.Values.ContainsKey("Placement") ? (BlockPlacement)Activator.CreateInstance(Type.GetType("BlockPlacement" + properties.Values["Placement"], true)) : new BlockPlacement();
		if (properties.Values.ContainsKey("MovementMode"))
		{
			// byte.Parse throws on values outside 0 to 255.
			block.MovementMode = byte.Parse(properties.Values["MovementMode"]);
		}
		if (properties.Values.ContainsKey("Tag"))
		{
			block.Tags = (BlockTags)Enum.Parse(typeof(BlockTags), properties.Values["Tag"]);
		}
		if (properties.Values.ContainsKey("Texture"))
		{
			setTextures(block, properties.Values["Texture"]);
		}
		foreach (XmlNode child in _element.ChildNodes)
		{
			if (child.NodeType == XmlNodeType.Element && child.Name.Equals("drop"))
			{
				addDrop(block, (XmlElement)child);
			}
		}
		// Init runs after the properties, textures and drops are set. LightValue is applied only
		// after Init.
		block.Init();
		if (properties.Values.ContainsKey("LightValue"))
		{
			block.SetLightValue(GameUtils.ParseFloat(properties.Values["LightValue"]));
		}
	}

	/// <summary>
	/// One id for every side, or six ids in BlockFace order; the same for every instance (Meta).
	/// </summary>
	private static void setTextures(Block _block, string _value)
	{
		string[] ids = _value.Split(',');
		// All 16 instances get the same textures.
		for (int instance = 0; instance < 16; instance++)
		{
			if (ids.Length == 1)
			{
				_block.SetTextureId2(instance, int.Parse(ids[0]));
				continue;
			}
			// Ids map to sides in BlockFace order; a list shorter than six sets only the first
			// sides.
			for (int side = 0; side < ids.Length; side++)
			{
				_block.SetTextureIdForSide(instance, (BlockFace)side, int.Parse(ids[side]));
			}
		}
	}

	private static void addDrop(Block _block, XmlElement _drop)
	{
		// A drop without an event fires on Destroy; without prob it always drops.
		EnumDropEvent dropEvent = _drop.HasAttribute("event") ? (EnumDropEvent)Enum.Parse(typeof(EnumDropEvent), _drop.GetAttribute("event")) : EnumDropEvent.Destroy;
		// "2,5" gives a minimum of 2 and a maximum of 5; a single "3" serves as both.
		string[] count = (_drop.HasAttribute("count") ? _drop.GetAttribute("count") : "1").Split(',');
		float prob = _drop.HasAttribute("prob") ? GameUtils.ParseFloat(_drop.GetAttribute("prob")) : 1f;
		_block.AddDropItem(dropEvent, _drop.GetAttribute("name"), int.Parse(count[0]), int.Parse(count[count.Length - 1]), prob);
	}
}
