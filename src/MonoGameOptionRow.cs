/*
 * Binds one game option pref to either a text box or a dropdown. Init builds the control, showing
 * one of the two by InputType and filling dropdown items from localization keys or numeric Values.
 * SetDefaultValue then loads the current pref into the control and sets isInitialized.
 * OnSelectionChanged writes nothing until that flag is set, so it must follow Init. User edits
 * write the pref back and tint the label when the value differs from the current game mode's
 * default. Game name and world changes ask the options panel to revalidate the name.
 */
using System;
using UnityEngine;

public class MonoGameOptionRow : MonoBehaviour
{
	public EnumGamePrefs GameOption;

	public GOValueType ValueType;

	public string TitleLocalizationKey;

	public bool IsStatic;

	public GOInputType InputType;

	public object[] Values;

	public string[] ValueLocalizationKeys;

	public string DescriptionLocalizationKey;

	public UIPopupList dropdownList;

	public UIInput textBox;

	public UILabel title;

	public UILabel DescriptionTitle;

	public UILabel DescriptionContent;

	public bool IsCustomControl;

	private string cachedValue;

	private bool isInitialized;

	private Transform btnStart;

	private Color nonDefaultColor;

	private MonoGameOptionPanel parentPanel;

	public void Init(bool newGamePanel, Transform _btnStart, MonoGameOptionPanel _parentPanel)
	{
		this.btnStart = _btnStart;
		this.parentPanel = _parentPanel;
		// A pale yellow used to mark values that differ from the game mode default.
		this.nonDefaultColor = new Color(1f, 1f, 0.55f);
		if (this.GameOption == EnumGamePrefs.GameName && newGamePanel)
		{
			// Pressing submit in the new-game name box clicks the start button, but only when one
			// was given and the name validates.
			this.textBox.onSubmit += delegate(string _text)
			{
				if (this.btnStart && this.parentPanel.ValidateGameName())
				{
					this.btnStart.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
			};
		}
		if (this.dropdownList != null || this.textBox != null)
		{
			if (this.InputType == GOInputType.Textbox)
			{
				this.textBox.transform.parent.gameObject.SetActive(true);
				if (this.dropdownList != null)
				{
					this.dropdownList.transform.parent.gameObject.SetActive(false);
				}
				// The first value key, localized, becomes the text box's initial text.
				if (this.ValueLocalizationKeys.Length > 0)
				{
					this.textBox.text = Localization.Localize(this.ValueLocalizationKeys[0]);
				}
			}
			else if (this.InputType == GOInputType.Radiolist)
			{
				this.dropdownList.transform.parent.gameObject.SetActive(true);
				if (this.textBox != null)
				{
					this.textBox.transform.parent.gameObject.SetActive(false);
				}
				this.dropdownList.items.Clear();
				// Here items follow the key order, so the item index is the value: a bool is false
				// at index 0 and true at index 1, as SetDefaultValue and OnSelectionChanged
				// expect.
				if (this.IsCustomControl || this.ValueType == GOValueType.Bool)
				{
					foreach (string key in this.ValueLocalizationKeys)
					{
						this.dropdownList.items.Add(Localization.Localize(key));
					}
				}
				else if (this.ValueType == GOValueType.Int)
				{
					foreach (object obj in this.Values)
					{
						// Each entry of Values must be a boxed int for this cast.
						int num = (int)obj;
						if (num == 0)
						{
							// A value of 0 means unlimited. For example, Values {0, 1, 5} with key
							// K give Format(K+"s", unlimited), Format(K, 1) and Format(K+"s", 5).
							this.dropdownList.items.Add(string.Format(Localization.Localize(this.ValueLocalizationKeys[0] + "s"), Localization.Localize("goUnlimited")));
						}
						else
						{
							this.dropdownList.items.Add(string.Format(Localization.Localize(this.ValueLocalizationKeys[0] + ((num <= 1) ? string.Empty : "s")), num));
						}
					}
				}
			}
		}
		this.title.text = Localization.Localize(this.TitleLocalizationKey);
		if (this.GameOption == EnumGamePrefs.GameName)
		{
			// A stored name shorter than 2 characters is replaced by "MyGame" before it is shown
			// and validated.
			if (GamePrefs.GetString(EnumGamePrefs.GameName).Length < 2)
			{
				GamePrefs.Set(EnumGamePrefs.GameName, "MyGame");
			}
			this.textBox.text = GamePrefs.GetString(EnumGamePrefs.GameName).Trim();
			this.parentPanel.ValidateGameName();
		}
	}

	public void SetDefaultValue()
	{
		// Any failure here, such as an out-of-range item index or a missing control, is swallowed
		// so that isInitialized is still set.
		try
		{
			if (this.ValueType == GOValueType.Int)
			{
				int value = GamePrefs.GetInt(this.GameOption);
				if (this.InputType == GOInputType.Textbox)
				{
					this.textBox.text = value.ToString();
				}
				else if (this.IsCustomControl)
				{
					// Custom int controls use the pref value directly as an item index.
					this.dropdownList.selection = this.dropdownList.items[value];
				}
				else
				{
					string text = value.ToString();
					if (value == 0)
					{
						text = Localization.Localize("goUnlimited");
					}
					// Rebuilds the same formatted text Init produced for this value, so the
					// selection matches an existing item.
					this.dropdownList.selection = string.Format(Localization.Localize(this.ValueLocalizationKeys[0] + ((value == 1) ? string.Empty : "s")), text);
				}
			}
			else if (this.ValueType == GOValueType.Bool)
			{
				// false selects item 0 and true selects item 1.
				this.dropdownList.selection = this.dropdownList.items[(!GamePrefs.GetBool(this.GameOption)) ? 0 : 1];
			}
			else if (this.InputType == GOInputType.Textbox)
			{
				this.textBox.text = GamePrefs.GetString(this.GameOption);
			}
			else
			{
				// A stored string not in the list gives IndexOf -1, and the indexer then throws
				// into the catch above.
				this.dropdownList.selection = this.dropdownList.items[this.dropdownList.items.IndexOf(GamePrefs.GetString(this.GameOption))];
			}
		}
		catch
		{
		}
		// Set only after loading, so change events raised while assigning the selections above do
		// not write prefs.
		this.isInitialized = true;
	}

	private void SetLabelColor(Color color)
	{
		if (this.InputType == GOInputType.Textbox)
		{
			this.textBox.transform.FindChild("Label").GetComponent<UILabel>().color = color;
		}
		else
		{
			this.dropdownList.transform.FindChild("Label").GetComponent<UILabel>().color = color;
		}
	}

	private bool IsDefaultValue()
	{
		// Without a current game mode, every value counts as non-default and gets the tinted
		// label.
		if (this.parentPanel.CurrentGameMode == null)
		{
			return false;
		}
		// Each row holds the pref in column 0 and its default for this game mode in column 2.
		object[,] supportedGamePrefsInfo = this.parentPanel.CurrentGameMode.GetSupportedGamePrefsInfo();
		int num = -1;
		for (int i = 0; i < supportedGamePrefsInfo.GetLength(0); i++)
		{
			if (this.GameOption == (EnumGamePrefs)supportedGamePrefsInfo[i, 0])
			{
				num = i;
				break;
			}
		}
		switch (this.ValueType)
		{
		case GOValueType.Int:
			return GamePrefs.GetInt(this.GameOption) == (int)supportedGamePrefsInfo[num, 2];
		case GOValueType.Bool:
			return GamePrefs.GetBool(this.GameOption) == (bool)supportedGamePrefsInfo[num, 2];
		case GOValueType.String:
			return GamePrefs.GetString(this.GameOption) == (string)supportedGamePrefsInfo[num, 2];
		default:
			return false;
		}
	}

	protected void OnHover(bool isOver)
	{
		if (isOver)
		{
			this.DescriptionTitle.text = Localization.Localize(this.TitleLocalizationKey).Replace(":", string.Empty);
			this.DescriptionContent.text = Localization.Localize(this.DescriptionLocalizationKey);
		}
	}

	public void OnSelectionChanged(string selectedItem)
	{
        if (!this.isInitialized)
        {
            return;
        }
        // The index of the selected text in the item list, or -1 if it is absent.
        int num = this.dropdownList.items.FindIndex(0, delegate (string t)
        {
            return t == selectedItem;
        });
        if (this.ValueType == GOValueType.Int)
		{
            // For ints an unmatched selection falls back to index 0.
            num = ((num >= 0) ? num : 0);
			// With Values, the index maps to a value: for Values {0, 1, 5}, choosing the third
			// item stores 5. Without Values, the index itself is stored.
			if (this.Values != null)
			{
				GamePrefs.Set(this.GameOption, (int)this.Values[num]);
			}
			else
			{
				GamePrefs.Set(this.GameOption, num);
			}
		}
		else if (this.ValueType == GOValueType.Bool)
		{
			// Only item 1 means true, so an unmatched selection (-1) stores false.
			GamePrefs.Set(this.GameOption, num == 1);
		}
		else
		{
			GamePrefs.Set(this.GameOption, (selectedItem != null) ? selectedItem.Trim() : null);
			if (this.GameOption == EnumGamePrefs.GameWorld)
			{
				MonoGameOptionPanel component = GameObject.Find("GameOptionsPanel").GetComponent<MonoGameOptionPanel>();
				component.ValidateGameName();
			}
		}
		// Recomputed after every change, so the label tint follows whether the new value equals
		// the game mode default.
		if (!this.IsDefaultValue())
		{
			this.SetLabelColor(this.nonDefaultColor);
		}
		else
		{
			this.SetLabelColor(Color.white);
		}
	}

	protected void OnInput(string text)
	{
		// Rows without a text box forward input to the dropdown.
		if (this.textBox == null)
		{
			if (this.dropdownList != null)
			{
				this.dropdownList.gameObject.SendMessage("OnInput", text, SendMessageOptions.DontRequireReceiver);
			}
			return;
		}
		if (this.ValueType == GOValueType.Int)
		{
			int num = 0;
			// Only positive ints are stored; "abc" or "0" leave the pref unchanged.
			int.TryParse(text, out num);
			if (num > 0)
			{
				GamePrefs.Set(this.GameOption, num);
			}
		}
		else
		{
			// Stores the text box's trimmed text rather than the text argument.
			GamePrefs.Set(this.GameOption, (this.textBox.text != null) ? this.textBox.text.Trim() : null);
		}
		if (this.GameOption == EnumGamePrefs.GameName)
		{
			GameObject gameObject = GameObject.Find("GameOptionsPanel");
			if (gameObject != null)
			{
				MonoGameOptionPanel component = gameObject.GetComponent<MonoGameOptionPanel>();
				component.ValidateGameName();
			}
		}
	}

	protected void OnClick()
	{
		if (this.textBox == null && this.dropdownList == null)
		{
			return;
		}
		// Rows without a text box pass the click on to the dropdown.
		if (this.textBox == null)
		{
			this.dropdownList.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return;
		}
		// Clicking the game name row saves the trimmed name and revalidates it.
		if (this.GameOption == EnumGamePrefs.GameName)
		{
			GamePrefs.Set(this.GameOption, (this.textBox.text != null) ? this.textBox.text.Trim() : null);
			MonoGameOptionPanel component = GameObject.Find("GameOptionsPanel").GetComponent<MonoGameOptionPanel>();
			component.ValidateGameName();
		}
	}

	public void OnInputTextChanged(string text)
	{
		// Unlike OnInput, this stores the text untrimmed.
		GamePrefs.Set(this.GameOption, this.textBox.text);
	}
}
