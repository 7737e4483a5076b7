/*
 * Lists item groups for the creative-menu grid and fills that grid with the selected group's
 * items. List rows 0–2 are fixed: all, all blocks, all items. Each row from 3 onward maps to the
 * loaded group at row minus 3. Groups come from group*.xml files in Data/Config/Groups and are
 * sized to the grid's columns and rows. The grid's OnItemAdded and OnItemRemoved calls edit the
 * active group's slots, but only while the AddBlocks checkbox is ticked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NGuiListItemGroup : NGuiList
{
	private NGuiInvGridCreativeMenu invGrid;
	private UICheckbox checkAddBlocks;

	/// <summary>
	/// -1 when a fixed row is shown; otherwise an index into groups.
	/// </summary>
	private int activeGroupIdx;
	private int selectedIdx;
	public List<GroupBlock> groups = new List<GroupBlock>();

	protected override void Awake()
	{
		base.Awake();

		selectedIdx = 0;

		this.invGrid = base.transform.parent.Find("InvGridItems").GetComponent<NGuiInvGridCreativeMenu>();

		//Find the AddBlocks field
		for (int i = 0; (checkAddBlocks == null) && i < base.transform.parent.childCount; i++)
		{
			Transform child = base.transform.parent.GetChild(i);
			if (child.GetComponent<UICheckbox>() != null)
			{
				checkAddBlocks = child.GetComponent<UICheckbox>();
			}
		}
		if (checkAddBlocks != null)
		{
			//make sure that AddBlocks is unchecked
			checkAddBlocks.isChecked = false;
		}

		LoadBlockGroups();
	}

	protected void OnEnable()
	{
		// Redisplays the last selected row whenever the list becomes enabled again.
		if (selectedIdx >= 0)
		{
			OnSelected(selectedIdx, string.Empty);
		}
	}

	private void LoadBlockGroups()
	{
		groups.Clear();

		string xmlFileName = string.Empty;
		// A file that fails to parse ends the loop. Groups loaded before it stay, and the error
		// names that file.
		try
		{
			object[] files = GameUtils.GetFiles(GameUtils.GetGamePath("Data/Config/Groups"), "group*.xml");
			foreach (object fi in files)
			{
				xmlFileName = ((FileInfo)fi).Name;

				GroupBlock block = GroupBlock.FromXml(xmlFileName, invGrid.col, invGrid.row);
				this.groups.Add(block);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Loading and parsing block group file '" + xmlFileName + "': " + e.Message);
		}

		// These three fixed rows are why group indices are offset by 3.
		List<string> nameList = new List<string>();
		nameList.Add("[All]");
		nameList.Add("[All Blocks]");
		nameList.Add("[All Items]");

		foreach (GroupBlock g in this.groups)
		{
			nameList.Add(g.name);
		}

		SetContent(NGuiListItem.ToArray(nameList.ToArray()));
		Select(0);
	}

	private ItemStack[] toItemStackArray(List<ItemValue> _itemList)
	{
		ItemStack[] o = new ItemStack[_itemList.Count];
		for (int i = 0; i < _itemList.Count; i++)
		{
			// Every entry is shown as a stack of 99.
			o[i] = new ItemStack(_itemList[i], 99);
		}
		return o;
	}

	protected override void OnSelected(int _idx, string _text)
	{
		if (invGrid == null)
		{
			return;
		}

		selectedIdx = _idx;

		// For example, row 4 selects groups[1]. A row past the loaded groups changes nothing.
		if ((_idx > 2) && ((_idx - 3) < groups.Count))
		{
			this.activeGroupIdx = _idx - 3;
			invGrid.SetContent(toItemStackArray(groups[activeGroupIdx].items), true);
		}
		else if (_idx == 0)
		{
			activeGroupIdx = -1;
			ItemStack[] blocks = invGrid.GetAllBlocks();
			ItemStack[] items = invGrid.GetAllItems();
			List<ItemStack> buffer = new List<ItemStack>(blocks);
			buffer.AddRange(items);
			invGrid.SetContent(buffer.ToArray(), true);
		}
		else if (_idx == 1)
		{
			activeGroupIdx = -1;
			invGrid.SetContent(invGrid.GetAllBlocks(), true);
		}
		else if (_idx == 2)
		{
			activeGroupIdx = -1;
			invGrid.SetContent(invGrid.GetAllItems(), true);
		}
	}

	/// <summary>
	/// Groups change only while AddBlocks is checked and a loaded group's row is selected; a search
	/// unselects it, so its results are taken as from "[All]".
	/// </summary>
	public void OnItemRemoved(int _idx)
	{
		// A removal is stored as an empty item value at the slot index.
		if (this.checkAddBlocks.isChecked
			&& (activeGroupIdx >= 0) && (activeGroupIdx + 3 == SelectedListIndex))
		{
			//remove item
			groups[activeGroupIdx].AddBlock(ItemStack.Empty.itemValue, _idx);
		}
	}

	public void OnItemAdded(int _idx, ItemStack _itemStack)
	{
		if (this.checkAddBlocks.isChecked
			&& (activeGroupIdx >= 0) && (activeGroupIdx + 3 == SelectedListIndex))
		{
			//add item
			groups[activeGroupIdx].AddBlock(_itemStack.itemValue, _idx);
		}
	}
}
