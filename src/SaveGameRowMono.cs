/*
 * Shows one save-game list row. SetData fills the labels and routes the child Sprite's button to
 * SaveGameSelected. Selecting the row sends its save name, level and mode upward and marks it
 * selected. The next Update grays the sprite and broadcasts SaveGameDeSelected under the parent,
 * where every row except the sender restores its default color and clears its selection.
 */
using System;
using UnityEngine;

public class SaveGameRowMono : MonoBehaviour
{
	public UILabel GameName;

	public UILabel GameDate;

	public UILabel GameLevel;

	public UILabel GameTime;

	private string saveName;

	private string gameModeName;

	private string levelName;

	private bool isSelected;

	private Color defaultColor;

	private UISprite sprite;

	private UIButtonMessage buttonMessage;

	protected void Awake()
	{
		this.sprite = base.transform.FindChild("Sprite").GetComponent<UISprite>();
		this.buttonMessage = base.transform.FindChild("Sprite").GetComponent<UIButtonMessage>();
		// The sprite's starting color is saved so deselection can restore it.
		this.defaultColor = this.sprite.color;
	}

	public void SetData(string gameName, string gameDate, string gameLevel, string gameTime, string gameMode)
	{
		this.saveName = gameName;
		this.levelName = gameLevel;
		this.gameModeName = gameMode;
		// Shows only the text before the first '#', so "World#2" displays as "World"; the full
		// name stays in saveName and is sent on selection.
		this.GameName.text = gameName.Split(new char[]
		{
			'#'
		})[0];
		this.GameDate.text = gameDate + " - " + gameTime;
		this.GameLevel.text = gameLevel;
		// The GameTime label shows the game mode, while date and time share GameDate.
		this.GameTime.text = gameMode;
		this.buttonMessage.functionName = "SaveGameSelected";
		this.buttonMessage.target = base.gameObject;
	}

	protected void SaveGameDeSelected(GameObject selectedObject)
	{
		if (selectedObject != base.gameObject)
		{
			base.transform.FindChild("Sprite").GetComponent<UISprite>().color = this.defaultColor;
			this.isSelected = false;
		}
	}

	protected void SaveGameSelected()
	{
		base.SendMessageUpwards("SelectedSaveGameChanged", new string[]
		{
			this.saveName,
			this.levelName,
			this.gameModeName
		}, SendMessageOptions.RequireReceiver);
		this.isSelected = true;
	}

	protected void Update()
	{
		// The color check makes the broadcast happen once per selection, because the sprite stays
		// grey afterwards.
		if (this.isSelected && this.sprite.color != Color.grey)
		{
			this.sprite.color = Color.grey;
			base.transform.parent.gameObject.BroadcastMessage("SaveGameDeSelected", base.gameObject, SendMessageOptions.RequireReceiver);
		}
	}
}
