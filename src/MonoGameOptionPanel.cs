/*
 * Runs a game setup screen, for either a new game or a saved one. It scans the world folders for
 * levels and their map_info.xml, lists only the levels that allow the selected game mode, and
 * builds option rows for the prefs that mode supports. Choices go straight into GamePrefs, and the
 * other methods read them back, so GameWorld and GameMode are the shared state linking level
 * choice, mode choice and name checks. Awake must run first, because it fills the mode list, level
 * table and option descriptors that later handlers index into. The continue screen also reads each
 * save's world header and selects the newest save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

using System.Xml;

public class MonoGameOptionPanel : MonoBehaviour
{
	//Inspector properties
	public bool IsNewGameScreen = false;
	public GameObject GameOption;

	public UILabel LevelTitle;

	public UIPopupList GameModeList;
	public UITexture levelPreview;

	//Private
	private Transform _gameOptionList;
	/// <summary>
	/// Descriptors for every pref the panel can show, keyed by pref; a row object exists only for
	/// prefs spawned for the current mode.
	/// </summary>
	private Dictionary<EnumGamePrefs, GameOptionInfo> _gameOptions;

	public GameMode CurrentGameMode;

	/// <summary>
	/// Kept in the same order as GameModeList.items, so a list index picks the matching mode in
	/// both.
	/// </summary>
	private List<GameMode> _gameModes;

	/// <summary>
	/// Keyed by world directory name, which is also the name given to each level list item.
	/// </summary>
	private Dictionary<string, LevelInfo> _levelList;
	public Texture2D noPreviewImage;

	public Transform LevelList;
	public Transform DuplicateGameName;
	public Transform SaveGameList;
	public GameObject LevelListItem;
	public GameObject SaveGameListItem;

	public UILabel DescriptionTitle;
	public UILabel DescriptionContent;

	public UILabel LevelName;
	public UILabel LevelDescription;

	public MonoGameOptionRow GameModeOption;
	public MonoGameOptionRow GameNameOption;
	public MonoGameOptionRow GameWorldOption;

	public Transform NewSection;
	public Transform ContinueSection;

	/// <summary>
	/// Both flags are static and are only ever set to true in this class, so once any instance sets
	/// them, every instance keeps repositioning those grids in LateUpdate.
	/// </summary>
	private static bool _LateInit = false;
	private static bool _SaveGameSetup = false;
	private Transform _startButton;

	/// <summary>
	/// Name plus level of the selected save, used to ignore a repeat selection of the same row.
	/// </summary>
	private string _SelectedSaveGameInfoHash = string.Empty;
	private List<SaveGameEntry> _SaveGameData = new List<SaveGameEntry>();
	private struct SaveGameEntry
	{
		public string GameName;
		public string LevelName;
		public string GameMode;
		public DateTime LastModified;
	}

	protected void Awake()
	{
		// The start button is looked up under the parent, so the panel must sit beside it in the
		// hierarchy.
		_startButton = transform.parent.FindInChilds("btnStart");

		_gameOptions = new Dictionary<EnumGamePrefs, GameOptionInfo>();
		_gameModes = new List<GameMode>();
		_levelList = new Dictionary<string, LevelInfo>();

		_gameOptionList = transform.FindInChilds("GameOptionsList");

		// _levelList was created empty just above, so the guard in LevelChanged makes this call
		// return at once; the visible selection is made later by CreateLevelEntries.
		LevelChanged(GamePrefs.GetString(EnumGamePrefs.GameWorld));

		NewSection.gameObject.SetActive( IsNewGameScreen );
		ContinueSection.gameObject.SetActive( !IsNewGameScreen );

		// Descriptors must exist before any mode change spawns rows, and the mode list must be
		// filled before CreateLevelEntries filters levels by mode.
		SetupGameOptions();
		SetUpGameModeOptions ();

		GameNameOption.Init(IsNewGameScreen, _startButton, this);
		GameWorldOption.Init(IsNewGameScreen, _startButton, this);
		GameModeOption.Init(IsNewGameScreen, _startButton, this);

		CreateLevelList();
		CreateLevelEntries();

		_LateInit = true;

		if(!IsNewGameScreen)
		{
			// Unless a list item is literally "null", IndexOf gives -1, so this only destroys
			// option rows and spawns none; selecting the first save then picks the real mode.
			GameModeChanged ("null");

			SetUpSaveGameList();

			_SaveGameSetup = true;
		}
		else
		{
			// Hidden first so that ValidateGameName alone decides whether it appears.
			_startButton.gameObject.SetActive(false);
			ValidateGameName();
		}
	}

	protected void LateUpdate()
	{
		if (_LateInit) {
			//This forces the grid to render.
			_gameOptionList.GetComponent<UIGrid> ().Reposition ();
			_gameOptionList.gameObject.SetActive(true);
		}

		if(_SaveGameSetup)
		{
			SaveGameList.GetComponent<UIGrid>().Reposition();
		}

		LevelList.gameObject.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Receives the localized label shown in GameModeList, not a type name; its index in the list
	/// selects the entry in _gameModes.
	/// </summary>
	protected void GameModeChanged(string selectedItem)
	{
		int itemIndex = GameModeList.items.IndexOf(selectedItem);

		_gameOptionList.gameObject.SetActive(false);

		//destroy all spawned game options
		foreach (GameOptionInfo goi in _gameOptions.Values)
		{
			if (goi.GameOptionObject != null)
				Destroy(goi.GameOptionObject);
		}
		_gameOptionList.GetComponent<UIGrid> ().Reposition();

		if(itemIndex < _gameModes.Count && itemIndex > -1)
		{
			//Spawn game options supported by game mode
			object[,] whitelist = _gameModes[itemIndex].GetSupportedGamePrefsInfo();
			for(int x = 0; x < whitelist.GetLength(0); x++)
			{
				EnumGamePrefs option = (EnumGamePrefs)((int)(whitelist[x, 0]));
				SpawnGameOption (option);
			}

			CurrentGameMode = _gameModes[itemIndex];
			// Stores the type name, for example "GameModeCreative", which CreateLevelEntries
			// strips to "Creative" when matching a level's Modes list.
			GamePrefs.Set(EnumGamePrefs.GameMode, _gameModes[itemIndex].GetType().Name);

			_gameOptionList.GetComponent<UIGrid> ().Reposition();

			// The level list depends on the mode, so it is rebuilt after the mode pref changes.
			CreateLevelEntries ();
		}
	}

	/// <summary>
	/// Reads the name and world from GamePrefs rather than from the UI, so callers must set those
	/// prefs before calling. The label shows only the first failing check, in this order: empty,
	/// "Default" (case-sensitive, so "default" passes), an existing save folder for this world, a
	/// world with no main.ttw, then any character outside ASCII letters, digits and space. For
	/// example, "My_Game" fails only on the underscore. The start button is shown only when every
	/// check passes.
	/// </summary>
	public bool ValidateGameName()
	{
		string gameName = GamePrefs.GetString(EnumGamePrefs.GameName);
		string worldName = GamePrefs.GetString(EnumGamePrefs.GameWorld);

		bool isNotEmpty = gameName.Trim().Length > 0;
		bool isNotDefault = !gameName.Equals("Default");
		bool isUnique = !File.Exists(GameUtils.GetDataPath("Data/Worlds") + "/" + worldName + "/Saves/" + gameName + "/main.ttw");
		bool realLevelCheck = File.Exists(GameUtils.GetDataPath("Data/Worlds") + "/" + worldName + "/main.ttw");

		Regex containsSpecialChars = new Regex("[^a-zA-Z0-9 ]");
		bool hasSpecialChars = containsSpecialChars.IsMatch(gameName);

		UILabel cLabel = DuplicateGameName.GetComponent<UILabel>();
		if(!isNotEmpty)
			cLabel.text = "Empty";
		else if(!isNotDefault)
			cLabel.text = "'Default' not allowed";
		else if(!isUnique)
			cLabel.text = "Game already exists";
		else if(!realLevelCheck)
			cLabel.text = "Can't play this level";
		else if (hasSpecialChars)
			cLabel.text = "No special characters allowed";

		bool valid = (isNotEmpty && isNotDefault && isUnique && realLevelCheck && !hasSpecialChars);
		DuplicateGameName.gameObject.SetActive(!valid);
		_startButton.gameObject.SetActive(valid);
		return valid;
	}

	protected void ToggleLevelList(GameObject go)
	{
		LevelList.gameObject.GetComponent<UIGrid>().Reposition();
		// The grandparent of LevelList is the dropdown container, so this toggles its visibility.
		LevelList.parent.parent.gameObject.SetActive(!LevelList.parent.parent.gameObject.activeSelf);

		Vector3 tmpScale = LevelList.parent.parent.FindChild("Background").localScale;
		// The background grows to fit the items: with 5 items and a cellHeight of 20 it becomes
		// 5*20+8 = 108 high.
		tmpScale.y = (LevelList.childCount*LevelList.gameObject.GetComponent<UIGrid>().cellHeight)+8f;
		LevelList.parent.parent.FindChild("Background").localScale = tmpScale;
	}

	protected void LevelChanged(GameObject levelListItem)
	{
		string selectedItem = levelListItem.GetComponent<UILabel>().text;
		LevelChanged(selectedItem);
	}

	/// <summary>
	/// selectedItem must be a key of _levelList, or the dictionary lookups below throw.
	/// </summary>
	protected void LevelChanged(string selectedItem)
	{
		if(LevelList != null && _levelList.Count > 0 && selectedItem != null)
		{
			// The old item is found by the world name still in GamePrefs, which works because list
			// items are named after their level's directory.
			Transform oldLevelSelection = LevelList.FindChild(GamePrefs.GetString(EnumGamePrefs.GameWorld));
			GamePrefs.Set(EnumGamePrefs.GameWorld, selectedItem.Trim());

			Transform newLevelSelection = LevelList.Find(GamePrefs.GetString(EnumGamePrefs.GameWorld));

			if(oldLevelSelection != null)
			{
				// An alpha of 0 clears the old highlight, and the dark grey with full alpha marks
				// the new one.
				oldLevelSelection.FindChild("Label").gameObject.GetComponent<UIButtonColor>().defaultColor = new Color(1,1,1,0);
				oldLevelSelection.FindChild("Highlight").gameObject.GetComponent<UISprite>().color = new Color(1,1,1,0);
			}
			if(newLevelSelection != null)
			{
				newLevelSelection.FindChild("Label").gameObject.GetComponent<UIButtonColor>().defaultColor = new Color(0.25f,0.25f,0.25f,1f);
				newLevelSelection.FindChild("Highlight").gameObject.GetComponent<UISprite>().color = new Color(0.25f,0.25f,0.25f,1f);
			}

			LevelList.parent.parent.gameObject.SetActive(false);
			LevelList.parent.parent.parent.FindChild("Popup Button").FindChild("Label").GetComponent<UILabel>().text = selectedItem;

			// Whether a save name is unique depends on the world, so the name is checked again
			// after each level change.
			ValidateGameName();

			LevelTitle.text = selectedItem;
			// The name from map_info.xml is preferred, with the directory name as fallback.
			if(_levelList[selectedItem].CustName != null)
				LevelName.text = _levelList[selectedItem].CustName;
			else
				LevelName.text = _levelList[selectedItem].RealName;
			LevelDescription.text = _levelList[selectedItem].Description;

			string filename = "file://" + GameUtils.GetDataPath("Data/Worlds") + "/" + selectedItem + "/map_thumbnail.jpg";
			// Runs as a coroutine so the thumbnail read does not block the frame.
			StartCoroutine(LoadPreview(filename));
		}
	}

	IEnumerator LoadPreview(string filename)
	{
		WWW www = new WWW(filename);
		while (!www.isDone)
			yield return new WaitForSeconds(Time.deltaTime);
		// A missing thumbnail or any load error shows noPreviewImage instead.
		if (www != null && www.error == null)
			levelPreview.mainTexture = www.texture;
		else
			levelPreview.mainTexture = noPreviewImage;
	}

	/// <summary>
	/// Each subdirectory of Data/Worlds becomes one level keyed by its name, so this must run only
	/// once per instance: _levelList is not cleared here, and Add throws on a key already present.
	/// </summary>
	protected void CreateLevelList()
	{
		DirectoryInfo dir = new DirectoryInfo(GameUtils.GetDataPath("Data/Worlds"));

		DirectoryInfo[] Dirs = dir.GetDirectories();
		foreach (var d in Dirs)
		{
			LevelInfo levelInfo = new LevelInfo();
			string filename = d.FullName + "/map_info.xml";
			levelInfo.RealName = d.Name;
			if(!GameUtils.FileExists(filename))
			{
				// A world with no map_info.xml is offered only under the "Creative" mode.
				levelInfo.GameModes = new string[]{"Creative"};
				levelInfo.Description = "No Description Found";
				_levelList.Add(levelInfo.RealName, levelInfo);
			} else
			{
				XmlDocument xmlDoc = new XmlDocument();
				FileStream fs = new FileStream(filename, FileMode.Open);
				xmlDoc.Load(XmlReader.Create(fs));
				fs.Close();
				XmlNodeList nodes = xmlDoc.SelectNodes("//MapInfo/property");
				DynamicProperties properties = new DynamicProperties();
				foreach (XmlNode childNode in nodes)
				{
					properties.Add(childNode);
				}

				if(properties.Values.ContainsKey("Name"))
					levelInfo.CustName = properties.Values["Name"];
				if(properties.Values.ContainsKey("Modes"))
					levelInfo.GameModes = properties.Values["Modes"].Replace(" ",string.Empty).Split(new char[]{','});
				else
					levelInfo.GameModes = new string[]{"Creative"};
				if(properties.Values.ContainsKey("Description"))
					levelInfo.Description = properties.Values["Description"];
				_levelList.Add(levelInfo.RealName, levelInfo);
			}
		}
	}

	/// <summary>
	/// Rebuilds the level list with only the levels whose Modes include the current GameMode pref
	/// minus its "GameMode" prefix. The level matching the GameWorld pref is selected if it is
	/// listed; otherwise the first listed level is, so a mode switch never leaves a hidden world
	/// selected while any level qualifies.
	/// </summary>
	protected void CreateLevelEntries()
	{
		bool foundHighlite = false;
		bool first = true;
		GameObject firstObject = null;

		foreach(Transform t in LevelList)
		{
			Destroy(t.gameObject);
		}

		foreach (string level in _levelList.Keys)
		{
			LevelInfo levelInfo = _levelList[level];
			bool isWhiteListedLevel = false;
			for(int x = 0; x < levelInfo.GameModes.Length; x++)
			{
				if(GamePrefs.GetString(EnumGamePrefs.GameMode).Replace("GameMode", string.Empty) == levelInfo.GameModes[x])
				{
					isWhiteListedLevel = true;
					break;
				}
			}
			//Skip this level only if not whitelisted
			if(!isWhiteListedLevel)
				continue;

			GameObject tmp = (GameObject)Instantiate(LevelListItem);
			tmp.name = levelInfo.RealName;
			tmp.transform.parent = LevelList;
			tmp.transform.localPosition = new Vector3(0,0,-1);
			tmp.transform.localScale = new Vector3(1,1,1);
			tmp.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = levelInfo.RealName;
			// Clicks on the label are sent as messages to this panel, which is how
			// LevelChanged(GameObject) gets called.
			tmp.transform.FindChild("Label").gameObject.GetComponent<UIButtonMessage>().target = gameObject;
			tmp.transform.FindChild("Label").gameObject.GetComponent<UIDraggablePanelMouseScroll>().draggablePanel = LevelList.parent.gameObject;
			if(levelInfo.RealName == GamePrefs.GetString(EnumGamePrefs.GameWorld))
			{
				UISprite tmpSprite = tmp.transform.FindChild("Highlight").gameObject.GetComponent<UISprite>();
				tmpSprite.color = new Color(0.25f,0.25f,0.25f,1f);
				// Goes through LevelChanged so the popup label, description, preview and name
				// check all follow the selection.
				LevelChanged(tmp.name);
				foundHighlite = true;
			}

			if(first)
			{
				firstObject = tmp;
				first = false;
			}
		}

		//Make sure atleast one of the levels has been selected
		if(!foundHighlite && firstObject != null)
		{
			UISprite tmpSprite = firstObject.transform.FindChild("Highlight").gameObject.GetComponent<UISprite>();
			tmpSprite.color = new Color(0.25f,0.25f,0.25f,1f);
			LevelChanged(firstObject.name);
		}

		LevelList.gameObject.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Only fills the descriptor table; rows are spawned later, and only for the prefs the selected
	/// mode supports. Clearing first keeps Add from throwing on a repeat call.
	/// </summary>
	protected void SetupGameOptions()
	{
		_gameOptions.Clear();

		for(int x = 0; x < _gameOptionList.childCount; x++)
		{
			Destroy(_gameOptionList.GetChild(x).gameObject);
		}

		CreateGameOptionCustom(EnumGamePrefs.GameDifficulty, GOValueType.Int, "goDifficulty", false, GOInputType.Dropdown, "goDifficultyDesc", new string[]{"goDifficulty1", "goDifficulty2", "goDifficulty3", "goDifficulty4", "goDifficulty5"});
		CreateGameOptionBool(EnumGamePrefs.FriendlyFire, "goFriendlyFire", false, "goOn", "goOff");
		// Int options carry one unit key for every value and the list of selectable values.
		CreateGameOptionInt(EnumGamePrefs.MatchLength, "goMatchLength", true, "goMinute", new object[]{0, 5, 10, 15, 20, 30, 60});
		CreateGameOptionInt(EnumGamePrefs.FragLimit, "goFragLimit", true, "goFrag", new object[]{0, 1, 5, 10, 15, 20, 25, 50});
		CreateGameOptionInt(EnumGamePrefs.DayCount, "goDayCount", true, "goDay", new object[]{0, 1, 3, 5, 7, 9});
		CreateGameOptionBool(EnumGamePrefs.EnemySpawning, "goEnemySpawn", false, "goOn", "goOff");
		CreateGameOptionBool(EnumGamePrefs.RebuildMap, "goRebuildMap", true, "goRebuildMap2", "goRebuildMap1");
		CreateGameOptionBool(EnumGamePrefs.ZombiePlayers, "goZombiePlayers", false, "goOn", "goOff");
		CreateGameOptionBool(EnumGamePrefs.ServerIsPublic, "goPublic", false, "goPublicOn", "goPublicOff");
		CreateGameOptionString(EnumGamePrefs.ServerPassword, "goPassword", true);
		CreateGameOptionBool(EnumGamePrefs.BuildCreate, "goBuildCreate", false, "goOn", "goOff");
		CreateGameOptionInt(EnumGamePrefs.DayNightLength, "goDayLength", false, "goMinute", new object[]{5, 6, 7, 8, 9, 10, 15, 20, 30, 40, 50});
		// A custom control has no Values array; its only value key is the default port as text.
		CreateGameOptionCustom(EnumGamePrefs.ServerPort, GOValueType.Int, "goPort", true, GOInputType.Textbox, "goPortDesc", new string[]{GameConstants.cDefaultPort.ToString()});
		CreateGameOptionInt(EnumGamePrefs.ServerMaxPlayerCount, "goMaxPlayers", true, "goPlayer", new object[]{2, 4, 6, 8, 10, 12, 14, 16});
		CreateGameOptionBool(EnumGamePrefs.ShowAllPlayersOnMap, "goShowPlayersOnMap", true, "goOn", "goOff");
		CreateGameOptionCustom(EnumGamePrefs.ZombiesRun, GOValueType.Int, "goZombiesRun", false, GOInputType.Dropdown, "goZombiesRunDesc", new string[]{"goZRDefault", "goZRNever", "goZRAlways"});
	}

	protected void SetUpGameModeOptions()
	{
		GameModeList.items.Clear();
		_gameModes.Clear();

		// Both lists are filled in one loop so their indexes stay aligned.
		for (int j=0;j<GameMode.AvailGameModes.Length;j++) {
			GameModeList.items.Add (Localization.Localize(GameMode.AvailGameModes[j].GetName()));
			_gameModes.Add (GameMode.AvailGameModes[j]);
		}
		// The saved mode pref is turned into a localization key by replacing its "GameMode" prefix
		// with "gm", for example "GameModeCreative" into "gmCreative"; if the localized text is
		// not listed, no mode is preselected and CurrentGameMode is left as it was.
		if (GameModeList.items.Contains (Localization.Localize(GamePrefs.GetString (EnumGamePrefs.GameMode).Replace ("GameMode", "gm")))) {
			int itemIndex = GameModeList.items.IndexOf(Localization.Localize(GamePrefs.GetString (EnumGamePrefs.GameMode).Replace ("GameMode", "gm")));
			GameModeList.selection = GameModeList.items[itemIndex];
			CurrentGameMode = _gameModes[itemIndex];
		}
	}

	/// <summary>
	/// Writes only the prefs that have a descriptor to gameOptions.sdf in the current save game
	/// directory.
	/// </summary>
	public void SaveGameOptions()
	{
		string fileName = WorldUtils.GetSaveGameDir() + "/gameOptions.sdf";
		List<EnumGamePrefs> prefs = new List<EnumGamePrefs>();

		foreach(EnumGamePrefs pref in _gameOptions.Keys)
		{
			prefs.Add (pref);
		}

		GamePrefs.Instance.Save(fileName, prefs);
	}

	public void LoadGameOptions()
	{
		string fileName = WorldUtils.GetSaveGameDir() + "/gameOptions.sdf";

		GamePrefs.Instance.Load(fileName);

		// Rows are touched only after Load returns, so any value they pull from GamePrefs is the
		// loaded one; prefs with no spawned row are skipped.
		foreach(EnumGamePrefs o in _gameOptions.Keys)
		{
			if (_gameOptions[o].GameOptionObject != null) {
				MonoGameOptionRow gameOptionRow = _gameOptions[o].GameOptionObject.GetComponent<MonoGameOptionRow> ();
				gameOptionRow.SetDefaultValue ();
			}
		}
	}

	/// <summary>
	/// Expects {game name, level name, localized mode label}, the order CreateSaveGameListObjects
	/// builds. The mode goes first because GameModeChanged rebuilds the option rows and the level
	/// list, so the level must be chosen afterwards. Options are loaded last so they apply to the
	/// rows that now exist. The start button is shown only if the save's mode label is one the mode
	/// list offers.
	/// </summary>
	protected void SelectedSaveGameChanged(string[] selectedItemInfo)
	{
		if(_SelectedSaveGameInfoHash == (selectedItemInfo[0] + selectedItemInfo[1]))
			return;
		_SelectedSaveGameInfoHash = selectedItemInfo[0] + selectedItemInfo[1];

		GameModeChanged(selectedItemInfo[2]);
		LevelChanged(selectedItemInfo[1]);

		GamePrefs.Set(EnumGamePrefs.GameName, selectedItemInfo[0].Trim());
		GamePrefs.Set(EnumGamePrefs.GameWorld, selectedItemInfo[1].Trim());

		// Shows the save's name in place of the level name that LevelChanged just set.
		LevelName.text = selectedItemInfo[0].Trim();

		LoadGameOptions();
		transform.parent.FindInChilds("btnStart").gameObject.SetActive(GameModeList.items.Contains(selectedItemInfo[2]));
	}

	/// <summary>
	/// Collects one entry for each Data/Worlds/&lt;level&gt;/Saves/&lt;game&gt; folder that holds a
	/// main.ttw. It skips folders whose name contains '#' and logs any save whose header cannot be
	/// read. The collected entries are then turned into rows.
	/// </summary>
	public void SetUpSaveGameList()
	{
		List<NGuiListItem> neededLevles = new List<NGuiListItem>();

		List<string> modPackagesList = new List<string>();
		List<string> modPackagesEnabledList = new List<string>();

		DirectoryInfo dirInfoRoot = new DirectoryInfo(GameUtils.GetDataPath("Data/Worlds"));

		UIGrid grid = SaveGameList.GetComponent<UIGrid>();
		DirectoryInfo[] levelDirs = dirInfoRoot.GetDirectories();

		//Reset the save games list
			for(int x = 0; x < SaveGameList.childCount; x++) {
				Destroy(SaveGameList.GetChild(x).gameObject);
			}
		// Cleared so that a repeat call does not list the same saves twice.
		_SaveGameData.Clear();

		foreach(DirectoryInfo curLevel in levelDirs)
		{
			string savesDir = curLevel.FullName + "/Saves";
			if(!Directory.Exists(savesDir))
			{
				continue;
			}

			List<DirectoryInfo> seenDirs = new List<DirectoryInfo>();
			seenDirs.AddRange(
			(new DirectoryInfo(savesDir)).GetDirectories());

			DirectoryInfo[] saveDirs = (new DirectoryInfo(savesDir)).GetDirectories();
			foreach(DirectoryInfo curSaveGame in saveDirs)
			{
				if(curSaveGame.Name.Contains("#")) continue;
				string worldFile = curSaveGame.FullName + "/main.ttw";

				if(File.Exists(worldFile))
				{
					try {
						WorldFileHeader header = new WorldFileHeader();
						header.Load(worldFile);

						string gameMode = string.Empty;
						foreach(GameMode gm in GameMode.AvailGameModes)
						{
							// Maps the mode ID stored in the header to the same localized "gm"
							// label the mode list uses; if no mode matches, the save is labelled
							// with the "gmSurvival" text.
							if(header.activeGameMode == gm.GetID())
							{
								gameMode = Localization.Localize(gm.ToString().Replace("GameMode", "gm"));
							}
						}
						if(gameMode.Length < 1)
							gameMode = Localization.Localize("gmSurvival");

						SaveGameEntry data = new SaveGameEntry();
						data.GameName = curSaveGame.Name;
						data.LevelName = curLevel.Name;
						data.GameMode = gameMode;
						// UTC write time of the world file, used both for sorting and for the
						// shown date and time.
						data.LastModified = File.GetLastWriteTimeUtc(worldFile);
						_SaveGameData.Add(data);
					}
					catch(System.Exception ex) {
						Debug.LogWarning("Error reading header of level '" + worldFile + "'. Ignoring. Msg: " + ex.Message);
					}
				}
			}
		}

		CreateSaveGameListObjects();
	}

	protected void CreateSaveGameListObjects()
	{
		List<SaveGameEntry> sortedGameList = new List<SaveGameEntry>();
		// Newest first: a save changed yesterday is listed above one changed last week.
		sortedGameList.AddRange(_SaveGameData.OrderByDescending(x => x.LastModified).ToArray());

		for(int x = 0; x < sortedGameList.Count; x++)
		{
			GameObject tmp;

			tmp = (GameObject)Instantiate(SaveGameListItem);
			tmp.transform.parent = SaveGameList;
			tmp.transform.localScale = Vector3.one;
			tmp.transform.localPosition = new Vector3(0, 0, -6);
			SaveGameRowMono saveGameRow = tmp.GetComponent<SaveGameRowMono>();
			saveGameRow.SetData(sortedGameList[x].GameName, sortedGameList[x].LastModified.ToShortDateString(), sortedGameList[x].LevelName, sortedGameList[x].LastModified.ToShortTimeString(), sortedGameList[x].GameMode);

			tmp.transform.FindChild("Sprite").GetComponent<UIDraggablePanelMouseScroll>().draggablePanel = SaveGameList.parent.gameObject;

			// The newest save is selected automatically, which sets mode, level and options before
			// the user clicks.
			if(x == 0) {
				SelectedSaveGameChanged(new string[]{sortedGameList[x].GameName, sortedGameList[x].LevelName, sortedGameList[x].GameMode});
				tmp.SendMessage("SaveGameSelected");
			}
		}
		_SaveGameSetup = true;
	}

	protected void CreateGameOptionString(EnumGamePrefs gamePref, string goKey, bool isStatic)
	{
		GameOptionInfo gameOption = new GameOptionInfo();
		gameOption.GamePref = gamePref;
		gameOption.ValueType = GOValueType.String;
		gameOption.TitleKey = goKey;
		gameOption.IsStatic = isStatic;
		gameOption.InputType = GOInputType.Textbox;
		// The description key is derived from the title key, so "goPassword" reads its text from
		// "goPasswordDesc".
		gameOption.DescriptionKey = string.Format("{0}Desc", goKey);
		gameOption.ValueKeys = new string[]{string.Empty};
		gameOption.Values = new object[]{string.Empty};
		gameOption.IsCustomControl = false;
		_gameOptions.Add(gamePref, gameOption);
	}

	protected void CreateGameOptionBool(EnumGamePrefs gamePref, string goKey, bool isStatic, string trueKey, string falseKey)
	{
		GameOptionInfo gameOption = new GameOptionInfo();
		gameOption.GamePref = gamePref;
		gameOption.ValueType = GOValueType.Bool;
		gameOption.TitleKey = goKey;
		gameOption.IsStatic = isStatic;
		gameOption.InputType = GOInputType.Dropdown;
		gameOption.DescriptionKey = string.Format("{0}Desc", goKey);
		// The keys follow the Values order, index 0 for false and 1 for true.
		gameOption.ValueKeys = new string[]{falseKey, trueKey};
		gameOption.Values = new object[]{false, true};
		gameOption.IsCustomControl = false;
		_gameOptions.Add(gamePref, gameOption);
	}

	protected void CreateGameOptionInt(EnumGamePrefs gamePref, string goKey, bool isStatic, string goValueKey, object[] values)
	{
		GameOptionInfo gameOption = new GameOptionInfo();
		gameOption.GamePref = gamePref;
		gameOption.ValueType = GOValueType.Int;
		gameOption.TitleKey = goKey;
		gameOption.IsStatic = isStatic;
		gameOption.InputType = GOInputType.Dropdown;
		gameOption.DescriptionKey = string.Format("{0}Desc", goKey);
		gameOption.ValueKeys = new string[] { goValueKey };
		gameOption.Values = values;
		gameOption.IsCustomControl = false;
		_gameOptions.Add(gamePref, gameOption);
	}

	/// <summary>
	/// Unlike the other builders, the caller names the description key and Values is left unset.
	/// </summary>
	protected void CreateGameOptionCustom(EnumGamePrefs gamePref, GOValueType valueType, string titleKey, bool isStatic, GOInputType inputType, string descriptionKey, string[] valueKeys)
	{
		GameOptionInfo gameOption = new GameOptionInfo();
		gameOption.GamePref = gamePref;
		gameOption.ValueType = valueType;
		gameOption.TitleKey = titleKey;
		gameOption.IsStatic = isStatic;
		gameOption.InputType = inputType;
		gameOption.DescriptionKey = descriptionKey;
		gameOption.ValueKeys = valueKeys;
		gameOption.IsCustomControl = true;
		_gameOptions.Add(gamePref, gameOption);
	}

	/// <summary>
	/// CurrentGameMode must be set, either by SetUpGameModeOptions or by a matched GameModeChanged,
	/// before this is called.
	/// </summary>
	public void ResetToDefaults()
	{
		CurrentGameMode.ResetGamePrefs ();
		foreach (GameOptionInfo goi in _gameOptions.Values)
		{
			if (goi.GameOptionObject != null) {
				MonoGameOptionRow monoGameOptionRow = goi.GameOptionObject.GetComponent<MonoGameOptionRow>();
				if (monoGameOptionRow != null) {
					monoGameOptionRow.SetDefaultValue ();
				}
			}
		}
	}

	/// <summary>
	/// Only deactivates the row and keeps it in the table; prefs without a descriptor are ignored.
	/// </summary>
	protected void HideGameOption(EnumGamePrefs gamePref)
	{
		if (!_gameOptions.ContainsKey (gamePref))
			return;
		if (_gameOptions[gamePref].GameOptionObject != null) {
			_gameOptions[gamePref].GameOptionObject.SetActive(false);
		}
	}

	protected void SpawnGameOption(EnumGamePrefs gamePref)
	{
		if (!_gameOptions.ContainsKey (gamePref))
			return;
		if (_gameOptions[gamePref].GameOptionObject != null) {
			_gameOptions[gamePref].GameOptionObject.SetActive(true);
		}
		// The row is built from the descriptor, and it shares the panel's description labels so
		// every row writes to the same pair.
		GameObject go = Instantiate(GameOption) as GameObject;
		go.transform.parent = _gameOptionList;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		GameOptionInfo goSpawnee = _gameOptions[gamePref];
		MonoGameOptionRow goRow = go.GetComponent<MonoGameOptionRow>();

		goRow.GameOption = goSpawnee.GamePref;
		goRow.ValueType = goSpawnee.ValueType;
		goRow.TitleLocalizationKey = goSpawnee.TitleKey;
		goRow.IsStatic = goSpawnee.IsStatic;
		goRow.InputType = goSpawnee.InputType;
		goRow.DescriptionLocalizationKey = goSpawnee.DescriptionKey;
		goRow.ValueLocalizationKeys = goSpawnee.ValueKeys;
		goRow.Values = goSpawnee.Values;
		goRow.IsCustomControl = goSpawnee.IsCustomControl;
		goRow.DescriptionTitle = DescriptionTitle;
		goRow.DescriptionContent = DescriptionContent;

		goSpawnee.GameOptionObject = goRow.gameObject;
		// GameOptionInfo is a struct, so the changed copy must be written back, or the table would
		// keep no reference to the new row.
		_gameOptions[gamePref] = goSpawnee;

		goRow.Init(IsNewGameScreen, _startButton, this);
		goRow.SetDefaultValue ();
	}
	/// <summary>
	/// A value type: reading it from the dictionary yields a copy, so changes need an explicit
	/// write back.
	/// </summary>
	protected struct GameOptionInfo
	{
		public EnumGamePrefs GamePref;
		public GOValueType ValueType;
		public string TitleKey;
		public bool IsStatic;
		public GOInputType InputType;
		public string DescriptionKey;
		public string[] ValueKeys;
		public object[] Values;
		public GameObject GameOptionObject;
		public bool IsCustomControl;
	}
	/// <summary>
	/// RealName is the directory name used as key; CustName and Description come from map_info.xml
	/// and may be null.
	/// </summary>
	protected struct LevelInfo
	{
		public string RealName;
		public string CustName;
		public string[] GameModes;
		public string Description;
	}
}
