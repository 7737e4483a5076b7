/*
 * Builds Recipe objects from recipe elements and hands them to CraftingManager, and writes
 * CraftingManager's recipes back out in the same element shape. getItem resolves every item name,
 * for both results and ingredients, and throws on an unknown one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// Reads and writes recipes.xml: &lt;recipe name count&gt; with &lt;ingredient name x y count&gt;
/// entries at centred grid positions; loaded recipes go to CraftingManager.
/// </summary>
public class RecipesFromXml
{
	public static void LoadRecipies(XmlFile _xmlFile)
	{
		XmlElement root = _xmlFile.XmlDoc.DocumentElement;
		if (root == null)
		{
			throw new Exception("No element <recipes> found!");
		}
		// Existing recipes are cleared before parsing, so a load replaces the whole set; an
		// exception from a later recipe leaves only the ones added before it.
		CraftingManager.ClearAllRecipes();
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element || !node.Name.Equals("recipe"))
			{
				continue;
			}
			XmlElement element = (XmlElement)node;
			Recipe recipe = new Recipe();
			recipe.itemValue = getItem(element);
			// A missing count means 1; a non-numeric one makes int.Parse throw.
			recipe.count = element.HasAttribute("count") ? int.Parse(element.GetAttribute("count")) : 1;
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.Name.Equals("ingredient"))
				{
					XmlElement ingredient = (XmlElement)child;
					Vector2i pos = new Vector2i(int.Parse(ingredient.GetAttribute("x")), int.Parse(ingredient.GetAttribute("y")));
					// Two ingredients at the same x and y: the later one replaces the earlier.
					recipe.ingredients[pos] = new ItemStack(getItem(ingredient), ingredient.HasAttribute("count") ? int.Parse(ingredient.GetAttribute("count")) : 1);
				}
			}
			CraftingManager.AddRecipe(recipe);
		}
	}

	private static ItemValue getItem(XmlElement _element)
	{
		ItemValue itemValue = ItemClass.GetItem(_element.GetAttribute("name"));
		if (itemValue.Equals(ItemValue.None))
		{
			throw new Exception("Recipe: item '" + _element.GetAttribute("name") + "' not found!");
		}
		return itemValue;
	}

	public static void SaveRecipes(string _filename)
	{
		using (StreamWriter writer = new StreamWriter(_filename))
		{
			writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			writer.WriteLine("<recipes>");
			foreach (Recipe recipe in CraftingManager.GetRecipes())
			{
				// Count is always written, so a saved recipe with count 1 reloads the same as one
				// without the attribute.
				writer.WriteLine("  <recipe name=\"" + recipe.GetName() + "\" count=\"" + recipe.count + "\">");
				foreach (KeyValuePair<Vector2i, ItemStack> pair in recipe.ingredients)
				{
					writer.WriteLine("    <ingredient name=\"" + ItemClass.list[pair.Value.itemValue.type].GetItemName(pair.Value.itemValue) + "\" x=\"" + pair.Key.x + "\" y=\"" + pair.Key.y + "\" count=\"" + pair.Value.count + "\"/>");
				}
				writer.WriteLine("  </recipe>");
			}
			writer.WriteLine("</recipes>");
		}
	}
}
