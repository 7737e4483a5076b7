/*
 * Wraps the NGUI creative menu in a GUIWindow that draws nothing itself. Opening shows the NGUI
 * menu and, if it holds a full-text search field with a UIInput, focuses that field and clears it.
 * Closing writes every item group flagged dirty to file before hiding the menu.
 */
using System;
using System.Reflection;
using UnityEngine;

public class CreativeMenuWindow : GUIWindow
{
	public static string CreativeMenuWindowName = ((MemberInfo)typeof(CreativeMenuWindow)).Name;

	public CreativeMenuWindow(GameManager _gm) : base(CreativeMenuWindow.CreativeMenuWindowName, 0, 0, false)
	{
		// Keeps the base x, width and height but places the window 10 units from the top.
		this.mWindowRect = new Rect(this.mWindowRect.x, 10f, this.mWindowRect.width, this.mWindowRect.height);
	}

	/// <summary>
	/// Nothing is drawn here; the visible menu is the NGUI window opened in OnOpen.
	/// </summary>
	public override void DrawWindow(bool _inputActive)
	{
	}

	public override void OnOpen()
	{
		Transform transform = NGUIWindowManager.Instance.Open(EnumNGUIWindow.CreativeMenu);
		NGuiEdtItemFulltextSearch componentInChildren = transform.gameObject.GetComponentInChildren<NGuiEdtItemFulltextSearch>();
		if (componentInChildren && componentInChildren.transform.GetComponent<UIInput>())
		{
			componentInChildren.transform.GetComponent<UIInput>().selected = true;
			componentInChildren.transform.GetComponent<UIInput>().text = string.Empty;
		}
	}

	public override void OnClose()
	{
		base.OnClose();
		Transform window = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.CreativeMenu);
		Transform transform = window.Find("ListGroups");
		if ((UnityEngine.Object)transform != (UnityEngine.Object)null)
		{
			NGuiListItemGroup component = transform.GetComponent<NGuiListItemGroup>();
			if ((UnityEngine.Object)component != (UnityEngine.Object)null)
			{
				// Only dirty groups are saved, so groups left unchanged are not rewritten on each
				// close.
				foreach (GroupBlock current in component.groups)
				{
					if (current.bDirty)
					{
						current.SaveToFile();
					}
				}
			}
		}
		NGUIWindowManager.Instance.Close(EnumNGUIWindow.CreativeMenu);
	}
}
