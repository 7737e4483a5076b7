/*
 * Inventory grid listing every holdable block as a full stack, split into pages chosen by
 * PageButtons. Item additions and removals are forwarded to a sibling ListGroups list when one is
 * found, and page buttons beyond the current page count are hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class NGuiInvGridCreativeMenu : NGuiInvGrid, INGuiButtonOnClick
{
	public Transform[] PageButtons;

	private NGuiListItemGroup m_listItemGroup;

	protected override void Awake()
	{
		base.Awake();

		SetContent(GetAllBlocks());

		Transform trans = transform.parent.Find("ListGroups");
		if (trans != null)
			m_listItemGroup = trans.GetComponent<NGuiListItemGroup>();

		for (int i = 0; i < PageButtons.Length; i++)
		{
			Transform pageButton = PageButtons[i];
			NGuiButtonOnClickHandler buttonOnClick = pageButton.GetComponent<NGuiButtonOnClickHandler>();
			// Buttons without a NGuiButtonOnClickHandler are left unwired; clicks on the others
			// arrive in NGuiButtonOnClick.
			if (buttonOnClick)
				buttonOnClick.OnClickDelegate = this;
		}
	}

	public ItemStack[] GetAllBlocks()
	{
		List<ItemStack> result = new List<ItemStack>();
		// Index 0 is skipped. One stack is made per texture instance index, so a block with three
		// indices appears three times, each at its StackNumber count.
		for (int i = 1; i < Block.MaxBlocks; i++)
		{
			if (ItemClass.list[i] is ItemUnknown)
				continue;

			//	filter out blocks that cannot be held
			if (!ItemClass.list[i].CanHold())
				continue;

			byte[] multiblocks = Block.Blocks[i].GetTextureInstanceIndices();

			for (int j = 0; j < multiblocks.Length; j++)
			{
				ItemValue iv = new ItemValue();
				iv.type = i;
				iv.blockinst = multiblocks[j];

				result.Add(new ItemStack(iv, ItemClass.list[i].StackNumber));
			}
		}
		
		return result.ToArray();
	}

	public ItemStack[] GetAllItems()
	{
		List<ItemStack> result = new List<ItemStack>();
		// Types from Block.MaxBlocks up to Block.BlockCount get one stack each, with blockinst 0.
		for (int i = Block.MaxBlocks; i < Block.BlockCount; i++)
		{
			if (ItemClass.list[i] is ItemUnknown)
				continue;

			//	filter out blocks that cannot be held
			if (!ItemClass.list[i].CanHold())
				continue;

			ItemValue iv = new ItemValue();
			iv.type = i;
			iv.blockinst = 0;

			result.Add(new ItemStack(iv, ItemClass.list[i].StackNumber));
		}

		return result.ToArray();
	}

	public override void OnItemRemoved(int _idx)
	{
		base.OnItemRemoved(_idx);
		if (m_listItemGroup != null)
			m_listItemGroup.OnItemRemoved(_idx);
	}

	public override void OnItemAdded(int _idx, ItemStack _itemStack)
	{
		base.OnItemAdded(_idx, _itemStack);
		if (m_listItemGroup != null)
			m_listItemGroup.OnItemAdded(_idx, _itemStack);
	}

	public override void SetContent(ItemStack[] _items, bool _bResetPage)
	{
		base.SetContent(_items, _bResetPage);

		// Button i stays visible only while i < numPages, so with 3 pages buttons 0 to 2 show.
		for (int i = 0; i < PageButtons.Length; i++)
			PageButtons[i].gameObject.SetActive(i < numPages);
	}

	public void NGuiButtonOnClick(Transform _t)
	{
		for (int i = 0; i < PageButtons.Length; i++)
		{
			if (PageButtons[i] == _t)
			{
				// The button's position in PageButtons is the page index.
				SetPage(i);
				break;
			}
		}
	}
}
