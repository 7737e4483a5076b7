/*
 * Recipe editor list: each row carries a Recipe as userData, plus a placeholder row with no recipe
 * for creating one. Selecting a row writes the current crafting grid back into the previous
 * recipe, then fills the crafting grid with the new recipe's ingredients and the output grid with
 * its result. Grid changes mark the row red; putting an item in the output grid while the
 * placeholder is selected creates a recipe. The save button rebuilds the crafting manager from all
 * rows and writes recipes.xml.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NGuiListEditableRecipes : NGuiList, INGuiButtonOnClick, IInvGridChangedListener
{
	public Transform InvGridCraftingGrid;

	public Transform InvGridCraftedItemGrid;

	public Transform BtnSave;

	private NGuiInvGrid invgridCraftingGrid;

	private NGuiInvGrid invgridCraftedItemGrid;

	/// <summary>
	/// Row index in content; -1 means nothing selected, 0 is treated as the placeholder row.
	/// </summary>
	private int selectedIdx = -1;

	/// <summary>
	/// Same row objects as content after SetContent, so changes to userData or color show up in
	/// both.
	/// </summary>
	private List<NGuiListItem> listItems;

	private Recipe editRecipe;

	private const string NewRecipeName = "<new item>";

    public NGuiListEditableRecipes()
	{	
	}
	protected override void Awake()
	{
		base.Awake();
		if (InvGridCraftingGrid != null)
		{
			invgridCraftingGrid = InvGridCraftingGrid.GetComponent<NGuiInvGrid>();
			// This object receives add and remove events from both grids through update.
			invgridCraftingGrid.AddChangeListener(this);
		}
		if (InvGridCraftedItemGrid != null)
		{
			invgridCraftedItemGrid = InvGridCraftedItemGrid.GetComponent<NGuiInvGrid>();
			invgridCraftedItemGrid.AddChangeListener(this);
		}
		if (BtnSave != null && BtnSave.GetComponent<NGuiButtonOnClickHandler>() != null)
		{
			BtnSave.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}
	}

	protected void OnEnable()
	{
		// The list is built only once, so rows keep unsaved edits across disable and enable.
		if (listItems != null)
		{
			return;
		}
		Recipe[] recipes = CraftingManager.GetRecipes();
		listItems = new List<NGuiListItem>();
		Recipe[] array = recipes;
		foreach (Recipe recipe in array)
		{
			NGuiListItem nGuiListItem = new NGuiListItem(recipe.GetName(), Color.white);
			nGuiListItem.userData = recipe;
			listItems.Add(nGuiListItem);
		}
		RefreshList();
	}
	protected void OnDisable()
	{
	}
	private void RefreshList()
	{
		foreach (NGuiListItem listItem in listItems)
		{
			if (listItem.userData != null)
			{
				listItem.text = ((Recipe)listItem.userData).GetName();
			}
		}
		// Adds a placeholder whenever the first row has a recipe, e.g. after update attached a new
		// recipe to the old placeholder.
		if (listItems.Count == 0 || listItems[0].userData != null)
		{
			listItems.Insert(0, new NGuiListItem(NewRecipeName, Color.yellow));
		}
		listItems.Sort((NGuiListItem i1, NGuiListItem i2) => i1.text.CompareTo(i2.text));
		SetContent(listItems.ToArray());
		// Sorting can move rows, so the row holding the edited recipe is found again and
		// reselected.
		for (int i = 0; editRecipe != null && i < listItems.Count; i++)
		{
			if (listItems[i].userData == editRecipe)
			{
				selectedIdx = i;
				Select(selectedIdx);
				break;
			}
		}
	}
	private void StoreGridInRecipe()
	{
		// The placeholder or no selection has no recipe to write to.
		if (selectedIdx <= 0)
		{
			return;
		}
		if (editRecipe == null)
		{
			return;
		}
		// Ingredients are rebuilt from scratch; each non-empty slot's linear index is turned into
		// a grid position by CraftingGrid.
		editRecipe.ingredients.Clear();
		CraftingGrid craftingGrid = new CraftingGrid(invgridCraftingGrid.GetItemStack(), invgridCraftingGrid.col, invgridCraftingGrid.row);
		int num = 0;
		ItemStack[] itemStack = invgridCraftingGrid.GetItemStack();
		foreach (ItemStack itemStack2 in itemStack)
		{
			if (!itemStack2.IsEmpty())
			{
				Vector2i key = craftingGrid.IdxToGridPos(num);
				editRecipe.ingredients[key] = itemStack2;
			}
			num++;
		}
	}
	protected override void OnSelected(int _idx, string _text)
	{
		if (invgridCraftingGrid == null)
		{
			return;
		}
		if (invgridCraftedItemGrid == null)
		{
			return;
		}
		if (_idx < 0 || _idx >= content.Length)
		{
			return;
		}
		// Must run before selectedIdx changes, or the old grid would be written into the newly
		// selected recipe.
		StoreGridInRecipe();
		selectedIdx = _idx;
		editRecipe = (Recipe)content[selectedIdx].userData;
		invgridCraftingGrid.ClearItemStack();
		invgridCraftedItemGrid.ClearItemStack();
		if (content[selectedIdx].userData == null)
		{
			return;
		}
		foreach (Vector2i key in ((Recipe)content[selectedIdx].userData).ingredients.Keys)
		{
			// Adds without refreshing per stack; one UpdateContent follows.
			invgridCraftingGrid.AddItemStackNoUpdate(key, ((Recipe)content[selectedIdx].userData).ingredients[key]);
		}
		invgridCraftingGrid.UpdateContent();
		invgridCraftedItemGrid.SetContent(new ItemStack[1]
		{
			new ItemStack(editRecipe.itemValue, editRecipe.count)
		});
	}
	public void OnInvGridItemRemoved(NGuiInvGrid _invGrid, int _idx, ItemStack _itemStack)
	{
		update(_invGrid);
	}
	public void OnInvGridItemAdded(NGuiInvGrid _invGrid, int _idx, ItemStack _itemStack)
	{
		update(_invGrid);
	}
	private void update(NGuiInvGrid _invGrid)
	{
		if (selectedIdx < 0)
		{
			return;
		}
		if (invgridCraftingGrid == null || invgridCraftedItemGrid == null)
		{
			return;
		}
		if (_invGrid == invgridCraftingGrid)
		{
			// Red marks a row with unsaved changes; the save button resets it to white.
			content[selectedIdx].color = Color.red;
			content[selectedIdx].uiLabel.color = content[selectedIdx].color;
		}
		if (_invGrid == invgridCraftedItemGrid)
		{
			ItemStack itemStack = invgridCraftedItemGrid.GetItemStack()[0];
			if (!itemStack.IsEmpty())
			{
				Recipe recipe = null;
				if (selectedIdx == 0)
				{
					// Filling the output grid on the placeholder row creates the recipe;
					// RefreshList then renames the row and inserts a fresh placeholder.
					recipe = new Recipe();
					listItems[0].userData = recipe;
				}
				else
				{
					recipe = (Recipe)content[selectedIdx].userData;
				}
				editRecipe = recipe;
				recipe.itemValue = itemStack.itemValue;
				recipe.count = itemStack.count;
				content[selectedIdx].color = Color.red;
				RefreshList();
			}
		}
	}

	public void NGuiButtonOnClick(Transform _t)
	{
		// Flushes the grid first so the selected recipe's latest ingredients are saved.
		StoreGridInRecipe();
		CraftingManager.ClearAllRecipes();
		NGuiListItem[] array = content;
		foreach (NGuiListItem nGuiListItem in array)
		{
			if (nGuiListItem.userData == null)
			{
				continue;
			}
			Recipe recipe = (Recipe)nGuiListItem.userData;
			// Recipes with no ingredients are left out of the manager and the saved file.
			if (recipe.ingredients.Count == 0)
			{
				continue;
			}
			Recipe[] recipes = CraftingManager.GetRecipes();
			foreach (Recipe recipe2 in recipes)
			{
				// Two recipes count as duplicates when they have the same number of ingredients
				// and every position of one holds an equal stack in the other; the duplicate is
				// only logged and still added.
				if (recipe2.Equals(recipe) || recipe.ingredients.Count != recipe2.ingredients.Count)
				{
					continue;
				}
				bool flag = true;
				foreach (Vector2i key in recipe2.ingredients.Keys)
				{
					if (recipe.ingredients.ContainsKey(key) && recipe.ingredients[key].Equals(recipe2.ingredients[key]))
					{
						continue;
					}
					flag = false;
					break;
				}
				if (flag)
				{
					Debug.LogError("Duplicate recipe found! R1=" + recipe.GetName() + " R2=" + recipe2.GetName());
				}
			}
			CraftingManager.AddRecipe(recipe);
		}
		RecipesFromXml.SaveRecipes(GameUtils.GetGamePath("Data/Config") + "/recipes.xml");
		foreach (NGuiListItem nGuiListItem2 in listItems)
		{
			if (nGuiListItem2.userData != null)
			{
				nGuiListItem2.color = Color.white;
				nGuiListItem2.uiLabel.color = nGuiListItem2.color;
			}
		}
	}
}
