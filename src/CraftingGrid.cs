/*
 * Maps a flat item array onto a grid whose coordinates are centred on the middle cell, then checks
 * and consumes recipe ingredients keyed by those coordinates. The array is held by reference, so
 * Remove writes straight into the caller's array.
 */
using System;

public class CraftingGrid
{
	ItemStack[] grid;
	int cols;
	int rows;

	public CraftingGrid (ItemStack[] _itemStack, int _cols, int _rows)
	{
		grid = _itemStack;
		cols = _cols;
		rows = _rows;
	}

	public bool CanCraft(Recipe _recipe)
	{
		foreach (Vector2i gridPos in _recipe.ingredients.Keys)
		{
			ItemStack cur = ItemStackFromIngredientPos(gridPos);
			ItemStack required = _recipe.ingredients[gridPos];
			// Positions off the grid read as ItemStack.Empty; a recipe with no ingredients passes.
			if (!cur.itemValue.Equals(required.itemValue) || cur.count < _recipe.ingredients[gridPos].count)
				return false;
		}

		return true;
	}

	public void Remove(Recipe _recipe, int _craftCount)
	{
		foreach (Vector2i gridPos in _recipe.ingredients.Keys)
		{
			ItemStack cur = ItemStackFromIngredientPos(gridPos);
			// Each ingredient is consumed craftCount times, and a stack at zero or below becomes
			// ItemStack.Empty. This write path does no IsOnGrid check.
			cur.count = ItemStackFromIngredientPos(gridPos).count - _recipe.ingredients[gridPos].count * _craftCount;
			
			ItemStackToIngredientPos(gridPos, cur.count <= 0 ? ItemStack.Empty : cur);
		}
	}

	private void ItemStackToIngredientPos(Vector2i gridPos, ItemStack _itemStack)
	{
		int idx = GridPosToIdx(gridPos.x, gridPos.y);
		grid[idx] = _itemStack;
	}

	private ItemStack ItemStackFromIngredientPos(Vector2i gridPos)
	{
		if (!IsOnGrid(gridPos.x, gridPos.y))
			return ItemStack.Empty;

		int idx = GridPosToIdx(gridPos.x, gridPos.y);
		return grid[idx];
	}

	public bool IsOnGrid(int _x, int _y)
	{
		return _x >= -cols / 2 && _x <= cols / 2 && _y >= -rows / 2 && _y <= rows / 2;
	}

	public int GridPosToIdx(int _x, int _y)
	{
		// For a 3x3 grid, (-1,-1) maps to 0, (0,0) to 4 and (1,1) to 8; IdxToGridPos inverts this,
		// so index 5 gives (1,0).
		return _x + cols / 2 + (_y + rows / 2) * cols;
	}

	public Vector2i IdxToGridPos(int _idx)
	{
		return new Vector2i(_idx % cols - cols / 2, _idx / cols - rows / 2);
	}
}
