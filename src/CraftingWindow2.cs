/*
 * Connects a GUIWindow to the NGUI crafting screens. On open it shows the crafting window, or the
 * crafting editor in edit mode, and opens the bag window if it isn't open yet. On close it hides
 * the matching window and the bag. Outside edit mode it first drops every item left in the
 * crafting grid at the local player's position.
 */
using System.Reflection;
using UnityEngine;

public class CraftingWindow2 : GUIWindow
{

	/// <summary>
	/// Registered window name is the class's own type name, "CraftingWindow2".
	/// </summary>
	public static string CraftingWindowName = ((MemberInfo)typeof(CraftingWindow2)).Name;

	private GameManager gameManager;

	public CraftingWindow2(GameManager _gameManager) : base(CraftingWindow2.CraftingWindowName, 0, 0, false)
	{
		this.gameManager = _gameManager;
	}

	public override void OnOpen()
	{
		base.OnOpen();
		if (!this.gameManager.IsEditMode())
		{
			NGUIWindowManager.Instance.Open(EnumNGUIWindow.Crafting);
		}
		else
		{
			NGUIWindowManager.Instance.Open(EnumNGUIWindow.CraftingEditor);
		}
		if (!WindowManager.IsWindowOpen(EnumNGUIWindow.Bag.ToString()))
		{
			WindowManager.Open(EnumNGUIWindow.Bag.ToString(), false);
		}
	}

	public override void OnClose()
	{
		if (!this.gameManager.IsEditMode())
		{
			NGUIWindowManager.Instance.Close(EnumNGUIWindow.Crafting);
			// Grid items are dropped only in play mode; the editor window is closed without
			// touching its contents.
			this.DropCraftingGridItems();
		}
		else
		{
			NGUIWindowManager.Instance.Close(EnumNGUIWindow.CraftingEditor);
		}
		WindowManager.Close(EnumNGUIWindow.Bag.ToString());
	}

	private void DropCraftingGridItems()
	{
		Transform window = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.Crafting);
		if (window)
		{
			Transform transform = window.Find("InvGridCrafting");
			if ((UnityEngine.Object)transform != (UnityEngine.Object)null)
			{
				NGuiInvGrid component = transform.GetComponent<NGuiInvGrid>();
				if ((UnityEngine.Object)component != (UnityEngine.Object)null)
				{
					// Set once any stack is dropped, so the drop sound plays a single time rather
					// than once per stack.
					bool flag = false;
					ItemStack[] itemStack = component.GetItemStack();
					for (int i = 0; i < itemStack.Length; i++)
					{
						ItemStack itemStack2 = itemStack[i];
						if (!itemStack2.IsEmpty())
						{
							// Each non-empty stack is dropped whole, with the fixed item lifetime,
							// and credited to the local player.
							this.gameManager.DropEntityItemServer((int)itemStack2.itemValue.rawData, itemStack2.count, this.gameManager.localPlayerData.viewEntity.GetPosition(), Vector3.zero, new Vector3(0.5f, 0f, 0.5f), GameConstants.ItemDropLifetime, this.gameManager.localPlayerData.entityPlayer, -1);
							flag = true;
						}
					}
					if (flag)
					{
						this.gameManager.PlaySoundAtEntity(this.gameManager.localPlayerData.entityPlayer, "itemdropped", false);
					}
				}
			}
		}
	}
}
