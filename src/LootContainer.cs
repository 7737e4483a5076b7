/*
 * Defines loot tables and rolls their contents. InitStatic must run before any container's Init,
 * which registers the container in a static 256-entry table under its Id. AddItem builds the entry
 * list. Spawn walks that list as a ring from a random start, rolling each entry's chance until the
 * target count is reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LootContainer
{
	public static void InitStatic()
	{
		LootContainer.lootList = new LootContainer[256];
		LootContainer.lootPlaceholderMap = new LootPlaceholderMap();
	}

	public void Init()
	{
		// Id indexes the 256-slot array, so it must lie from 0 to 255.
		LootContainer.lootList[this.Id] = this;
	}

	public void AddItem(ItemValue _itemValue, int _minCount, int _maxCount, float _prob)
	{
		this.itemsToSpawn.Add(new LootContainer.ItemCountProb(_itemValue, _minCount, _maxCount, _prob));
	}

	public static void Cleanup()
	{
		LootContainer.lootList = null;
		LootContainer.lootPlaceholderMap.Clear();
	}

	private ItemValue rndItemValue(ItemValue _value)
	{
		int maxUseTimes = ItemClass.list[_value.type].MaxUseTimes;
		if (maxUseTimes == 0)
		{
			return _value;
		}
		float num = UnityEngine.Random.Range(0.2f, 0.8f);
		// For example, MaxUseTimes 100 and a roll of 0.5 give usetimes 50, which is 20 to 80
		// percent worn. Items with MaxUseTimes 0 are returned unchanged.
		_value.usetimes = (int)((float)maxUseTimes * num);
		return _value;
	}

	public ItemStack[] Spawn(int _maxItems)
	{
		List<ItemStack> list = new List<ItemStack>();
		// The int overload of Random.Range excludes its upper bound, so the target lies from
		// minCount to maxCount - 1.
		int num = UnityEngine.Random.Range(this.minCount, this.maxCount);
		int num2 = 0;
		int num3 = UnityEngine.Random.Range(0, this.itemsToSpawn.Count);
		while (num2 < num && num2 < _maxItems)
		{
			float num4 = UnityEngine.Random.Range(0f, 1f);
			if (num4 <= this.itemsToSpawn[num3].prob)
			{
				LootContainer.ItemCountProb itemCountProb = this.itemsToSpawn[num3];
				// An entry holding ItemValue.None stands for a group: when its roll passes, each
				// sub-item is added and each counts toward the total.
				if (itemCountProb.itemValue.Equals(ItemValue.None))
				{
					foreach (LootContainer.ItemCountProb itemCountProb2 in itemCountProb.subItems)
					{
						// Adding 1 makes maxCount itself a possible stack size.
						list.Add(new ItemStack(this.rndItemValue(itemCountProb2.itemValue), UnityEngine.Random.Range(itemCountProb2.minCount, itemCountProb2.maxCount + 1)));
						num2++;
					}
				}
				else
				{
					list.Add(new ItemStack(this.rndItemValue(itemCountProb.itemValue), UnityEngine.Random.Range(itemCountProb.minCount, itemCountProb.maxCount + 1)));
					num2++;
				}
			}
			// The index wraps to 0, so entries are rolled again until enough items pass.
			num3++;
			if (num3 >= this.itemsToSpawn.Count)
			{
				num3 = 0;
			}
		}
		return list.ToArray();
	}

	public static LootContainer[] lootList;

	public static LootPlaceholderMap lootPlaceholderMap;

	public int Id;

	public string soundOpen;

	public string soundClose;

	public int minCount;

	public int maxCount;

	public bool bDestroyOnClose;

	public List<LootContainer.ItemCountProb> itemsToSpawn = new List<LootContainer.ItemCountProb>();

	public class ItemCountProb
	{
		public ItemCountProb(ItemValue _itemValue, int _minCount, int _maxCount, float _prob)
		{
			this.itemValue = _itemValue;
			this.prob = _prob;
			this.minCount = _minCount;
			this.maxCount = _maxCount;
			this.subItems = new List<LootContainer.ItemCountProb>();
		}

		public ItemValue itemValue;

		public float prob;

		public int minCount;

		public int maxCount;

		public List<LootContainer.ItemCountProb> subItems;
	}
}
