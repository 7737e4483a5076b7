/*
 * Keeps one static, process-wide list of recipes and answers queries about it: distinct recipe
 * names, every recipe, or the recipes whose output matches an item name. GetCraftableRecipe sorts
 * the list the first time it runs after any AddRecipe call. It then consumes ingredients from a
 * crafting grid for the first recipe the grid can satisfy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CraftingManager
{
	/// <summary>
	/// When false, the next GetCraftableRecipe call re-sorts the list. AddRecipe sets it back to
	/// false.
	/// </summary>
	private static bool isSortNeeded;

	private static List<Recipe> recipes = new List<Recipe>();

	public static void Cleanup()
	{
		CraftingManager.ClearAllRecipes();
	}

	public static void ClearAllRecipes()
	{
		CraftingManager.recipes.Clear();
	}

	public static void AddRecipe(Recipe _recipe)
	{
		CraftingManager.recipes.Add(_recipe);
		CraftingManager.isSortNeeded = false;
	}

	/// <summary>
	/// Duplicate names collapse to one entry. The array follows the HashSet's enumeration order,
	/// not the order the recipes were added.
	/// </summary>
	public static string[] GetRecipeNames()
	{
		HashSet<string> hashSet = new HashSet<string>();
		foreach (Recipe recipe in CraftingManager.recipes)
		{
			hashSet.Add(recipe.GetName());
		}
		string[] array = new string[hashSet.Count];
		int num = 0;
		foreach (string text in hashSet)
		{
			array[num++] = text;
		}
		return array;
	}

	public static Recipe[] GetRecipes()
	{
		return CraftingManager.recipes.ToArray();
	}

	public static Recipe[] GetRecipes(string _itemName)
	{
		ItemValue item = ItemClass.GetItem(_itemName);
		List<Recipe> list = new List<Recipe>();
		foreach (Recipe recipe in CraftingManager.recipes)
		{
			if (recipe.itemValue.Equals(item))
			{
				list.Add(recipe);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Orders recipes by descending ingredient count. For example, a 3-ingredient recipe sorts
	/// before a 1-ingredient one, so recipes with more ingredients are tried first.
	/// </summary>
	private static int comparer(Recipe _recipeA, Recipe _recipeB)
	{
		return _recipeB.ingredients.Count - _recipeA.ingredients.Count;
	}

	public static Recipe GetCraftableRecipe(CraftingGrid _craftingGrid, out int _count)
	{
		if (!CraftingManager.isSortNeeded)
		{
			CraftingManager.recipes.Sort(new Comparison<Recipe>(CraftingManager.comparer));
			CraftingManager.isSortNeeded = true;
		}
		_count = 0;
		// Recipes with no ingredients are skipped. The first recipe that crafts at least once is
		// returned, and _count tells how many were made.
		foreach (Recipe recipe in CraftingManager.recipes)
		{
			if (recipe.ingredients.Count != 0)
			{
				// Each pass removes one set of ingredients from the grid. Output that can't stack
				// stops the loop after a single craft.
				while (_craftingGrid.CanCraft(recipe))
				{
					_craftingGrid.Remove(recipe, 1);
					_count++;
					if (!ItemClass.list[recipe.itemValue.type].CanStack())
					{
						break;
					}
				}
				if (_count > 0)
				{
					return recipe;
				}
			}
		}
		return null;
	}
}
