/*
 * Lists the names of recipes that the bag, the quick-access bar and the item being dragged can
 * supply. The list is rebuilt whenever either grid changes or the panel opens. Names in
 * AlreadyCraftedList are coloured green and flagged through userData. Choosing a known recipe
 * first tries to return the crafting grid's items to the two grids, then takes one set of
 * ingredients from them and lays it out in the crafting grid. Choosing an unknown recipe only
 * tries to empty the crafting grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NGuiListCraftableItems : NGuiList, IInvGridChangedListener
{
	public Transform InvGridCraftingGrid;
	public Transform InvGridBag;
	public Transform InvGridQuickAccess;

	/// <summary>
	/// Names passed to AddRecipe, which the crafting grid calls whenever its contents match a
	/// recipe.
	/// </summary>
	public HashSet<string> AlreadyCraftedList = new HashSet<string>();

	private NGuiInvGridCrafting crafting;
	private NGuiInvGrid grid;
	private NGuiInvGrid quickAccess;
	private Color colorReady = Color.green;
	private Color colorNormal = Color.white;
	private List<string> itemList = new List<string>();

	protected override void Awake()
	{
		base.Awake();

		if (InvGridCraftingGrid != null)
			this.crafting = InvGridCraftingGrid.GetComponent<NGuiInvGridCrafting>();

		if (InvGridBag != null)
		{
			this.grid = InvGridBag.GetComponent<NGuiInvGrid>();
			this.grid.AddChangeListener(this);
		}

		if (InvGridQuickAccess != null)
		{
			this.quickAccess = InvGridQuickAccess.GetComponent<NGuiInvGrid>();
			this.quickAccess.AddChangeListener(this);
		}

		IsLocalized = true;
	}

	protected void OnEnable()
	{
		RetrieveCraftables();
	}

	private void RetrieveCraftables()
	{
		// Totals counts per ItemValue across both grids, so 3 in the bag plus 2 in quick access
		// count as 5; empty stacks are added too.
		Dictionary<ItemValue, int> items = new Dictionary<ItemValue, int>();
		foreach (ItemStack itemstack in grid.GetItemStack())
		{
			if (items.ContainsKey(itemstack.itemValue))
				items[itemstack.itemValue] += itemstack.count;
			else
				items[itemstack.itemValue] = itemstack.count;
		}

		foreach (ItemStack itemstack in quickAccess.GetItemStack())
		{
			if (items.ContainsKey(itemstack.itemValue))
				items[itemstack.itemValue] += itemstack.count;
			else
				items[itemstack.itemValue] = itemstack.count;
		}
		
		//	also count the item currently being dragged
		if (NGuiDragAndDropItemRoot.item != null) 
		{
			ItemStack item = NGuiDragAndDropItemRoot.item.itemStack;
			if (items.ContainsKey(item.itemValue))
				items[item.itemValue] += item.count;
			else
				items[item.itemValue] = item.count;
		}

		this.itemList.Clear();

		foreach (Recipe recipe in CraftingManager.GetRecipes())
		{
			// Several recipes can share a name, and the Contains check keeps each name once.
			if (recipe.CanBeCraftedWith(items) && !this.itemList.Contains(recipe.GetName()))
				this.itemList.Add(recipe.GetName());
		}

		this.itemList.Sort();

		NGuiListItem[] itemVals = new NGuiListItem[this.itemList.Count];
		for (int i = 0; i < itemVals.Length; i++)
		{
			Color color;
			bool alreadyKnownRecipe = AlreadyCraftedList.Contains(this.itemList[i]);
			color = alreadyKnownRecipe ? this.colorReady : this.colorNormal;
			itemVals[i] = new NGuiListItem(this.itemList[i], color);
			// userData holds the known flag that OnSelected reads back as a bool.
			itemVals[i].userData = alreadyKnownRecipe;
		}

		SetContent(itemVals);
	}


	/// <summary>
	/// Adds the recipe to the list, setting it up as 'already crafted' if not
	/// </summary>
	public void AddRecipe(Recipe _r)
	{
		string itemName = _r.GetName();
		AlreadyCraftedList.Add(itemName);

		// Only the first row with that name is recoloured. An unlisted name is still remembered
		// and shows green on the next rebuild.
		for (int i = 0; i < content.Length; i++)
		{
			if (content[i].text.Equals(itemName))
			{
				content[i].color = colorReady;
				if (content[i].uiLabel)
					content[i].uiLabel.color = colorReady;
				content[i].userData = true;
				break;
			}
		}
	}

	private bool AddCraftingResult()
	{
		// Clones are taken before any adds so both grids can be rolled back when a later stack
		// fails to fit.
		ItemStack[] bagBefore = ItemStack.CloneItemStack(grid.GetItemStack());
		ItemStack[] qaBefore = ItemStack.CloneItemStack(quickAccess.GetItemStack());

		foreach (ItemStack itemstack in crafting.GetItemStack())
		{
			// Each stack tries the bag first, then the quick-access bar; -1 from
			// AddItemStackNoUpdate means it did not fit.
			if (itemstack.IsEmpty() || grid.AddItemStackNoUpdate(itemstack) != -1) continue;
			if (quickAccess.AddItemStackNoUpdate(itemstack) != -1) continue;

			// No room anywhere: restore both grids and keep the crafting grid as it is.
			grid.SetContent(bagBefore);
			quickAccess.SetContent(qaBefore);
			return false;
		}

		// The grids are refreshed only after every stack has been placed.
		crafting.ClearItemStack();
		grid.UpdateContent();
		quickAccess.UpdateContent(); ;
		return true;
	}

	protected override void OnSelected(int _idx, string _text)
	{
		if (crafting == null)
			return;

		if (grid == null)
			return;

		// Rows hold names, so every recipe with that name is a candidate; an empty result does
		// nothing.
		Recipe[] candidates = CraftingManager.GetRecipes(_text);
		if (candidates.Length == 0)
			return;

		this.crafting.SetSelectedRecipes(candidates);

		//	player has not crafted it yet, just pass the required items
		if (!((bool)content[_idx].userData))
		{
			// The return value is ignored, so if the items do not fit, the crafting grid stays
			// filled.
			AddCraftingResult();
			this.crafting.UpdateCraftedItem();
			return;
		}

		//	is result already on grid?
		bool alreadyPresent = false;
		// If the crafting grid already matches a candidate, its contents stay. Otherwise they are
		// moved out first, and a failed move stops here.
		foreach (Recipe r in candidates)
		{
			if (r.Equals(this.crafting.GetCraftableRecipe()))
			{
				alreadyPresent = true;
				break;
			}
		}

		//	ok place items on grid
		if (!alreadyPresent && !AddCraftingResult())
			return;

		ItemStack[] bag = grid.GetItemStack();
		ItemStack[] qa = quickAccess.GetItemStack();
		// Bag slots come first, then quick-access slots, so the two can be split back by
		// bag.Length: a 20-slot bag and 8-slot bar give indices 0–19 and 20–27.
		ItemStack[] bagAndQA = new ItemStack[bag.Length + qa.Length];
		for (int i = 0; i < bagAndQA.Length; i++)
			bagAndQA[i] = i < bag.Length ? bag[i] : qa[i - bag.Length];

		foreach (Recipe recipe in candidates)
		{
			// The first candidate the combined inventory can make once is used; its ingredients
			// are removed from the combined array and placed at their recipe positions.
			if (recipe.CanCraft(bagAndQA) > 0)
			{
				recipe.RemoveRecipeFromItemStack(bagAndQA, 1);
				grid.SetContent(ItemStack.CloneItemStack(bagAndQA, 0, bag.Length));
				quickAccess.SetContent(ItemStack.CloneItemStack(bagAndQA, bag.Length, qa.Length));

				foreach (Vector2i gridPos in recipe.ingredients.Keys)
					crafting.AddItemStackNoUpdate(gridPos, recipe.ingredients[gridPos]);

				crafting.UpdateContent();
				// UpdateCraftedItem then looks up the recipe and fills the output grid.
				crafting.UpdateCraftedItem();
				break;
			}
		}
	}

	#region IInvGridChangedListener implementation
	public void OnInvGridItemRemoved(NGuiInvGrid _invGrid, int _idx, ItemStack _itemStack)
	{
		RepaintList();
	}
	public void OnInvGridItemAdded(NGuiInvGrid _invGrid, int _idx, ItemStack _itemStack)
	{
		RepaintList();
	}

	private void RepaintList()
	{
		// RetrieveCraftables reads both grids, so events arriving before both are resolved are
		// ignored.
		if (grid == null || quickAccess == null)
			return;

		RetrieveCraftables();
	}
	#endregion
}
