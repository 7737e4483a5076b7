/*
 * Drives a crafting inventory grid. Whenever its items change, it asks CraftingManager for a
 * matching recipe, shows the result in a separate output grid, and highlights the cells of the
 * recipe chosen in the recipe list. It listens to the output grid, so taking items out of it
 * consumes the ingredients from this grid through CraftingGrid.Remove. Matched recipes are
 * reported to the recipe list, which marks them as already crafted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NGuiInvGridCrafting : NGuiInvGrid, IInvGridChangedListener
{
	public Transform CraftedGrid;
	public Transform RecipeList;

	private NGuiInvGrid craftedGrid;
	private NGuiListCraftableItems recipeList;

	/// <summary>
	/// Recipe matched by the current grid contents, set by UpdateCraftedItem; null when nothing
	/// matches, including the tool-merge case.
	/// </summary>
	private Recipe candidateRecipe;
	/// <summary>
	/// Recipe whose ingredient cells are highlighted; set only through SetSelectedRecipes.
	/// </summary>
	private Recipe selectedRecipe;

	protected override void Awake()
	{
		base.Awake();
		
		// Registering as a listener lets OnInvGridItemRemoved react when the output is taken.
		if (CraftedGrid)
		{
			this.craftedGrid = CraftedGrid.GetComponent<NGuiInvGrid>();
			craftedGrid.AddChangeListener(this);
		}

		if (RecipeList)
			this.recipeList = RecipeList.GetComponent<NGuiListCraftableItems>();
	}

	protected void OnEnable()
	{
		// Each time the panel is shown, inputs, output and candidate start empty; the
		// selected-recipe highlight is kept and repainted.
		ClearItemStack();

		if (craftedGrid)
			craftedGrid.ClearItemStack();

		this.candidateRecipe = null;

		PaintSelectedGridBorders();
	}

	protected override void createSlots()
	{
		base.createSlots();
		PaintSelectedGridBorders();
	}

	public override void OnItemRemoved(int _idx)
	{
		base.OnItemRemoved(_idx);
		UpdateCraftedItem();
		PaintSelectedGridBorders();
	}

	public override void OnItemAdded(int _idx, ItemStack _itemStack)
	{
		base.OnItemAdded(_idx, _itemStack);
		UpdateCraftedItem();
		PaintSelectedGridBorders();
	}

	#region IInvGridChangedListener implementation
	public void OnInvGridItemRemoved(NGuiInvGrid _invGrid, int _idx, ItemStack _itemStack)
	{
		if(_invGrid == craftedGrid) //	Someone removed an item from the crafted grid , e.g. he crafted the current recipe
		{
			if (candidateRecipe == null)
			{
				// Without a recipe, the output can come from the tool case in UpdateCraftedItem,
				// which uses up every input, so the whole input grid is cleared.
				ClearItemStack();
				return;
			}

			// Rounds up the number of crafts the removed stack represents: a recipe yielding 4
			// with 6 items taken gives (6+4-1)/4 = 2 crafts. A recipe count of 0 counts as one
			// craft.
			int craftCount = candidateRecipe != null ? (candidateRecipe.count > 0 ? (_itemStack.count + candidateRecipe.count - 1) / candidateRecipe.count : 1) : 0;

			// CraftingGrid wraps the live items array, so Remove edits it in place before
			// SetContent is called with that same array.
			CraftingGrid grid = new CraftingGrid(items, col, row);
			grid.Remove(candidateRecipe, craftCount);
			SetContent(items);

			UpdateCraftedItem();
			PaintSelectedGridBorders();
		}
	}

	//	should never be called
	public void OnInvGridItemAdded(NGuiInvGrid _invGrid, int _idx, ItemStack _itemStack)
	{
	}
	#endregion
	#region Utility Methods
	public Recipe GetCraftableRecipe()
	{
		return candidateRecipe;
	}
	#endregion

	#region Recipe Searching, Crafting
	private bool CanCraftWithoutResult(out ItemValue _outItemValue)
	{
		// Merges stacks of one tool: every non-empty stack must match the first stack's ItemValue,
		// whose type needs MaxUseTimes above zero. The remaining-durability fractions are summed
		// and capped at 1. An empty grid leaves _outItemValue at None, so the result is false.
		float crafted = 0;
		_outItemValue = ItemValue.None;
		foreach (ItemStack itemStack in this.items)
		{
			if(!itemStack.IsEmpty())
			{
				if(_outItemValue.Equals(ItemValue.None))
				{
					//	stop if item does not have tools durability
					if(ItemClass.list[itemStack.itemValue.type].MaxUseTimes == 0)
						return false;

					_outItemValue = itemStack.itemValue;
					crafted = ((float)ItemClass.list[itemStack.itemValue.type].MaxUseTimes - (float)itemStack.itemValue.usetimes) / ItemClass.list[itemStack.itemValue.type].MaxUseTimes;
				}
				else
				{
					if(!_outItemValue.Equals(itemStack.itemValue))
						return false;

					crafted += ((float)ItemClass.list[itemStack.itemValue.type].MaxUseTimes - (float)itemStack.itemValue.usetimes) / ItemClass.list[itemStack.itemValue.type].MaxUseTimes;
				}
			}
		}

		crafted = Mathf.Min(1.0f, crafted);
		// For MaxUseTimes 100, remaining fractions 0.5 and 0.25 sum to 0.75, so usetimes on the
		// result is 100 - 75 = 25.
		int usetimes = (int)Mathf.Min(crafted * ItemClass.list[_outItemValue.type].MaxUseTimes, ItemClass.list[_outItemValue.type].MaxUseTimes);
		_outItemValue.usetimes = ItemClass.list[_outItemValue.type].MaxUseTimes - usetimes;

		return !_outItemValue.Equals(ItemValue.None);
	}

	public void UpdateCraftedItem()
	{
		if(craftedGrid == null)
			return;
		
		int craftCount;
		// A cloned array is passed, so CraftingManager never receives the live items array;
		// craftCount multiplies the recipe output shown.
		candidateRecipe = CraftingManager.GetCraftableRecipe(new CraftingGrid(ItemStack.CloneItemStack(this.items), col, row), out craftCount);

		//	replace crafted grid content with crafted items
		craftedGrid.SetContent(new ItemStack[]{candidateRecipe != null ? new ItemStack(candidateRecipe.itemValue, candidateRecipe.count * craftCount) : ItemStack.Empty});

		//	special case tools: no candidate yet, but tool can be crafted, e.g. Hand Drill
		ItemValue craftedItemValue;
		// The tool output is a single item and candidateRecipe stays null, which
		// OnInvGridItemRemoved relies on.
		if(candidateRecipe == null && CanCraftWithoutResult(out craftedItemValue))
		{
			craftedGrid.SetContent(new ItemStack[]{new ItemStack(craftedItemValue, 1)});
		}
		//	candidate was found
		if (candidateRecipe != null && this.recipeList != null)
		{
			recipeList.AddRecipe(candidateRecipe);
		}
	}
	#endregion

	#region Painting
	/// <summary>
	/// Sets the selected recipes; the first one is highlighted on the grid.
	/// </summary>
	public void SetSelectedRecipes(Recipe[] _recipes)
	{
		// Only the first recipe is kept; an empty array throws IndexOutOfRangeException.
		this.selectedRecipe = _recipes[0];
		PaintSelectedGridBorders();
	}
	
	private void PaintSelectedGridBorders()
	{
		CraftingGrid grid = new CraftingGrid(items, col, row);
		
		// Walks every centred coordinate and highlights a cell when the selected recipe has an
		// ingredient there. this.grid is the slot container, whose child order must match
		// CraftingGrid's index order.
		for (int colPos = -col / 2; colPos <= col / 2; colPos++)
		{
			for (int rowPos = -row / 2; rowPos <= row / 2; rowPos++)
			{
				int idx = grid.GridPosToIdx(colPos, rowPos);
				Transform child = this.grid.transform.GetChild(idx);
				
				Vector2i gridPos = new Vector2i(colPos, rowPos);
				child.GetComponent<NGuiDragAndDropContainer>().EnableBackground(this.selectedRecipe != null ? selectedRecipe.ingredients.ContainsKey(gridPos) : false);
			}			
		}
	}
	#endregion
}
