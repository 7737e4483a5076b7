/*
 * Builds a single-selection list of checkbox rows under a GridPanel/UIGrid child, one row per
 * NGuiListItem, and tracks the chosen entry by index and text. Clicks come back through
 * InternalOnClicked from a NGuiListEventReceiver added to each row. That call updates the
 * selection, sends OnListSelected to an optional receiver and calls the virtual OnSelected hook. A
 * selection survives SetContent when an entry with the same text is present.
 */
using System;
using UnityEngine;

public class NGuiList : MonoBehaviour
{
	public GameObject OnSelectedEventReceiver;
	public Transform prefabListItem;
	public Transform ScrollBar;
	public bool bShadowed;

	//	Runtime Consts (created in code)
	private GameObject gridPanel;	//	parent panel
	private GameObject uiGridGameObject;
	private UIGrid uiGrid;
	private UIScrollBar uiScrollBar;

	/// <summary>
	/// SelectedListEntry is matched by text on the next SetContent; SelectedListIndex is -1 when
	/// nothing is selected.
	/// </summary>
	public string SelectedListEntry;
	public int SelectedListIndex = -1;

	protected NGuiListItem[] content;
	protected bool IsLocalized;

	protected virtual void Awake()
	{
		//	need to create dynamic grid based content
		gridPanel = transform.Find("GridPanel").gameObject;

		if (ScrollBar)
			uiScrollBar = ScrollBar.GetComponent<UIScrollBar>();

		uiGridGameObject = gridPanel.transform.Find("UIGrid").gameObject;
		uiGrid = uiGridGameObject.GetComponent<UIGrid>();

		uiGrid.maxPerLine = 0;	//	we do not want a maximum entriest per line
	}

	public NGuiListItem[] GetContent()
	{
		return content;
	}

	public void SetContent(NGuiListItem[] _content)
	{
		SelectedListIndex = -1;

		content = _content;

		//	make sure we have no elements in grid already
		for (int i = uiGridGameObject.transform.childCount - 1; i >= 0; i--)
		{
			Transform child = uiGridGameObject.transform.GetChild(i);
			child.parent = null;
			Destroy(child.gameObject);
		}

		for (int i = 0; i < _content.Length; i++)
		{
			NGuiListItem itemVal = content[i];

			Transform gridItem = ((GameObject)NGUITools.AddChild(uiGridGameObject, prefabListItem.gameObject)).transform;
			
			// Centring the collider at half the cell width makes it cover one cell to the right of
			// the row's origin.
			gridItem.GetComponent<BoxCollider>().center = new Vector3(uiGrid.cellWidth / 2.0f, 0.0f, 0.0f);
			gridItem.GetComponent<BoxCollider>().size = new Vector3(uiGrid.cellWidth, uiGrid.cellHeight, 0.0f);
			UICheckbox checkbox = gridItem.GetComponent<UICheckbox>();
			// Sharing gridPanel as the radio root makes checking one row uncheck the others.
			checkbox.radioButtonRoot = gridPanel.transform;
			checkbox.gameObject.AddComponent<NGuiListEventReceiver>();

			for (int j = 0; j < gridItem.transform.childCount; j++)
			{
				Transform gridItemChild = gridItem.transform.GetChild(j);

				if (gridItemChild.name.Equals("Checkmark") || gridItemChild.name.Equals("Background"))
				{
					//	position the checkbox sprites
					gridItemChild.localScale = new Vector3(uiGrid.cellWidth, uiGrid.cellHeight * 1.1f, gridItemChild.localScale.z);

					UISprite sprite = gridItemChild.GetComponent<UISprite>();
					sprite.depth = 0;
				}

				UILabel label = gridItemChild.GetComponent<UILabel>();
				if (label != null)
				{
					label.text = itemVal.text;
					label.color = itemVal.color;
					label.depth = 1;
					label.effectStyle = bShadowed ? UILabel.Effect.Shadow : UILabel.Effect.None;
					// The label is stored on the item so its colour can be changed later without
					// rebuilding the list.
					itemVal.uiLabel = label;

					if (IsLocalized)
						gridItemChild.gameObject.AddComponent<UILocalize>();
				}
			}

			//	make sure currently selected entry is actielly selected
			if (_content[i].text.Equals(this.SelectedListEntry))
			{
				checkbox.isChecked = true;
				SelectedListIndex = i;
			}
			else
			{
				checkbox.isChecked = false;
			}

			//	add on clicked event
			NGuiListEventReceiver eventReceiver = checkbox.gameObject.GetComponent<NGuiListEventReceiver>();
			eventReceiver.parentList = this;
			eventReceiver.itemIdx = i;
			eventReceiver.text = itemVal.text;
		}

		uiGrid.Reposition();

		// If the remembered text is no longer listed, the selection is dropped.
		if (SelectedListIndex == -1)
			SelectedListEntry = null;

		if (uiScrollBar)
			uiScrollBar.scrollValue = 0;
	}

	public virtual bool Select(string _entryName)
	{
		// All checkmarks are cleared first, so an unknown name leaves nothing checked and returns
		// false; SelectedListEntry keeps its old text in that case.
		UnSelectAll();

		for (int i = 0; i < content.Length; i++)
		{
			if (content[i].text.Equals(_entryName))
			{
				Select(i);
				return true;
			}
		}

		return false;
	}

	public void UnSelectAll()
	{
		SelectedListIndex = -1;
		for (int i = 0; i < uiGridGameObject.transform.childCount; i++)
		{
			Transform child = uiGridGameObject.transform.GetChild(i);
			child.GetComponent<UICheckbox>().isChecked = false;
		}
	}

	public void Select(int _idx)
	{
		doSelect(_idx, true);
	}

	public void doSelect(int _idx, bool _bAdjustScrollbar)
	{
		// Out-of-range indexes are ignored, leaving the selection unchanged.
		if (_idx < 0 || _idx >= uiGridGameObject.transform.childCount)
			return;

		Transform child = uiGridGameObject.transform.GetChild(_idx);

		UICheckbox cb = child.GetComponent<UICheckbox>();
		if (cb)
			cb.isChecked = true;
		
		if (_bAdjustScrollbar && uiScrollBar)
			uiScrollBar.scrollValue = (float)_idx / (float)content.Length;

		SelectedListEntry = content[_idx].text;
		SelectedListIndex = _idx;
	}

	public void InternalOnClicked(int _idx, string _text)
	{
		// The clicked row is selected without moving the scrollbar; the receiver message is sent
		// before OnSelected runs.
		doSelect(_idx, false);

		if (OnSelectedEventReceiver)
			OnSelectedEventReceiver.SendMessage("OnListSelected", SendMessageOptions.DontRequireReceiver);

		OnSelected(SelectedListIndex, SelectedListEntry);
	}

	protected virtual void OnSelected(int _idx, string _text)
	{
	}
}
