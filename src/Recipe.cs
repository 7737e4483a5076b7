using System.Collections.Generic;

/// <summary>
/// A crafting recipe: ingredients keyed by centred grid position, made into count of itemValue.
/// </summary>
public class Recipe
{
	public Dictionary<Vector2i, ItemStack> ingredients = new Dictionary<Vector2i, ItemStack>();

	public ItemValue itemValue;

	public int count;

	public Recipe()
	{
	}

	public string GetName()
	{
		return ItemClass.list[itemValue.type].GetItemName(itemValue);
	}

	/// <summary>
	/// The total needed of each item value, wherever in the grid it goes.
	/// </summary>
	private Dictionary<ItemValue, int> getNeeded()
	{
		Dictionary<ItemValue, int> needed = new Dictionary<ItemValue, int>();
		foreach (ItemStack stack in ingredients.Values)
		{
			int num;
			needed.TryGetValue(stack.itemValue, out num);
			needed[stack.itemValue] = num + stack.count;
		}
		return needed;
	}

	public bool CanBeCraftedWith(Dictionary<ItemValue, int> _items)
	{
		foreach (KeyValuePair<ItemValue, int> pair in getNeeded())
		{
			int num;
			if (!_items.TryGetValue(pair.Key, out num) || num < pair.Value)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// How many times the recipe can be made from the stacks.
	/// </summary>
	public int CanCraft(ItemStack[] _stacks)
	{
		int result = int.MaxValue;
		foreach (KeyValuePair<ItemValue, int> pair in getNeeded())
		{
			int num = 0;
			foreach (ItemStack stack in _stacks)
			{
				if (stack.itemValue.Equals(pair.Key))
				{
					num += stack.count;
				}
			}
			result = System.Math.Min(result, num / pair.Value);
		}
		return (result == int.MaxValue) ? 0 : result;
	}

	/// <summary>
	/// Takes the ingredients for _craftCount makes out of the stacks, first stacks first.
	/// </summary>
	public void RemoveRecipeFromItemStack(ItemStack[] _stacks, int _craftCount)
	{
		foreach (KeyValuePair<ItemValue, int> pair in getNeeded())
		{
			int num = pair.Value * _craftCount;
			for (int i = 0; i < _stacks.Length && num > 0; i++)
			{
				if (_stacks[i].itemValue.Equals(pair.Key))
				{
					int taken = System.Math.Min(num, _stacks[i].count);
					num -= taken;
					_stacks[i].count -= taken;
					if (_stacks[i].count <= 0)
					{
						_stacks[i] = ItemStack.Empty;
					}
				}
			}
		}
	}
}
