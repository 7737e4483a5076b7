/*
 * Each test starts a client with the title menu open, then works the menus the way a user would
 * and checks the resulting GamePrefs, PlayerPrefs, files and network state. Windows are looked up
 * by enum through the NGUIWindowManager singleton, and opened, closed or checked by name through
 * the scene's GUIWindowManager. A click goes through UICamera, and a legacy GUI button is pressed
 * by setting GUI.pressButton; each is followed by one 0.02 s frame so handlers run before the
 * asserts. Tests share static game state, so Dispose resets several static fields and deletes
 * every directory recorded in made. The "Start" collection keeps xUnit from running these tests in
 * parallel with the rest of that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The menu windows as the menu scene joins them, from the title menu, driven by the messages a
// click, a typed text or a picked item sends.
[Collection("Start")]
public class MenuTests : IDisposable
{
    /// <summary>
    /// Found by type in the constructor; the test opens and closes windows by their enum name
    /// string through it.
    /// </summary>
    readonly GUIWindowManager wm;
    /// <summary>
    /// Directories created by a test. Dispose deletes each one that still exists, so a test that
    /// deletes one itself does no harm.
    /// </summary>
    readonly List<string> made = new List<string>();

    public MenuTests()
    {
        // Every test relies on this fresh client start and fails at once unless the title menu is
        // open afterwards.
        StartTests.StartClient();
        wm = (GUIWindowManager)UnityEngine.Object.FindObjectOfType(typeof(GUIWindowManager));
        Assert.True(IsOpen(EnumNGUIWindow.TitleMenu));
    }

    public void Dispose()
    {
        // These statics outlive a test. Clearing them keeps a started level load, a version reply
        // or an unconsumed button press from leaking into the next test.
        ConnectionManager.LevelLoadOperation = null;
        PlayerDataSaver.sCheckVersionResult = string.Empty;
        GUI.pressButton = null;
        Player.Reset();
        // The delete is recursive, so a save folder goes with everything written into it. Only
        // recorded leaf folders are removed, never "Default" itself.
        foreach (string d in made)
            if (Directory.Exists(d))
                Directory.Delete(d, true);
    }

    static Transform W(EnumNGUIWindow _w) { return NGUIWindowManager.Instance.GetWindow(_w); }
    /// <summary>
    /// The path is a slash-separated child path under the window. An unknown path makes Find return
    /// null, and GetComponent then throws.
    /// </summary>
    static T Get<T>(EnumNGUIWindow _w, string _path) where T : Component { return W(_w).Find(_path).GetComponent<T>(); }
    /// <summary>
    /// A window counts as open only if the manager lists it and its object is active; either one
    /// alone is not enough.
    /// </summary>
    bool IsOpen(EnumNGUIWindow _w) { return wm.IsWindowOpen(_w.ToString()) && W(_w).gameObject.activeSelf; }

    static void Click(Transform _t)
    {
        // This fails with the control's name if UICamera refuses the click. The frame that follows
        // lets handlers that act on the next update run before the caller asserts.
        Assert.True(UICamera.Click(_t.gameObject), _t.name + " can't be clicked");
        Player.Frame(0.02f);
    }

    static void Click(EnumNGUIWindow _w, string _path) { Click(W(_w).Find(_path)); }

    static void Press(string _button)
    {
        // The GUI code reads this during the frame and clears it. The null check after the frame
        // proves that a button with this label was drawn and took the press.
        GUI.pressButton = _button;
        Player.Frame(0.02f);
        Assert.Null(GUI.pressButton);
    }

    static void Type(UIInput _input, string _text)
    {
        // Clearing first makes the final text exactly _text. Without it, Insert would add to
        // whatever the field already held.
        _input.text = string.Empty;
        _input.Insert(_text);
    }

    const string Panel = "GameOptionsPanel/";
    /// <summary>
    /// The level list sits under the same options panel as the game option rows.
    /// </summary>
    const string LevelList = Panel + "NewSection/LevelSelect/LevelListBox/LevelListPanel/LevelList";

    /// <summary>
    /// Rows come back in child order, one per row. Every child of GameOptionsList must carry a
    /// MonoGameOptionRow, or this throws.
    /// </summary>
    static List<EnumGamePrefs> Rows(EnumNGUIWindow _w)
    {
        List<EnumGamePrefs> rows = new List<EnumGamePrefs>();
        foreach (Transform t in W(_w).Find(Panel + "GameOptionsList"))
            rows.Add(t.GetComponent<MonoGameOptionRow>().GameOption);
        return rows;
    }

    /// <summary>
    /// Returns the dropdown of the first NewGame row bound to _pref, or null when the current mode
    /// shows no such row.
    /// </summary>
    static UIPopupList RowPopup(EnumGamePrefs _pref)
    {
        foreach (Transform t in W(EnumNGUIWindow.NewGame).Find(Panel + "GameOptionsList"))
            if (t.GetComponent<MonoGameOptionRow>().GameOption == _pref)
                return t.GetComponent<MonoGameOptionRow>().dropdownList;
        return null;
    }

    string Folder(string _rel)
    {
        // The path is relative to Data/Worlds. CreateDirectory does nothing if the folder already
        // exists, yet the folder is still recorded for deletion.
        string dir = GameUtils.GetDataPath("Data/Worlds/" + _rel);
        Directory.CreateDirectory(dir);
        made.Add(dir);
        return dir;
    }

    /// <summary>A world offered in the given modes, with or without its header.</summary>
    void World(string _name, string _modes, bool _header)
    {
        string dir = Folder(_name);
        // The Modes value decides which game modes list this world. A world offered only for
        // Survival must stay out of the Deathmatch level list.
        File.WriteAllText(dir + "/map_info.xml", "<MapInfo><property name=\"Modes\" value=\"" + _modes + "\"/></MapInfo>");
        // A world without main.ttw is what the game name check reports as "Can't play this level".
        if (_header)
            new WorldFileHeader().Save(dir + "/main.ttw");
    }

    /// <summary>A saved game of the Default world: its header (mode id) written at the given time, its options.</summary>
    string SaveGame(string _game, int _mode, DateTime _written, int _fragLimit)
    {
        string dir = Folder("Default/Saves/" + _game);
        WorldFileHeader h = new WorldFileHeader();
        h.activeGameMode = _mode;
        // Saving writes the file, which stamps it with the current time. That is why the timestamp
        // is set only afterwards.
        h.Save(dir + "/main.ttw");
        // The continue window orders saves by this time. For example, a save dated +1 day sorts
        // before one dated -2 days.
        File.SetLastWriteTimeUtc(dir + "/main.ttw", _written);
        // This changes the live pref as well. Only FragLimit goes into gameOptions.sdf, so a later
        // reload of a save can be told apart by this one number, such as 5 against 25.
        GamePrefs.Set(EnumGamePrefs.FragLimit, _fragLimit);
        GamePrefs.Instance.Save(dir + "/gameOptions.sdf", new List<EnumGamePrefs> { EnumGamePrefs.FragLimit });
        return dir;
    }

    static List<string> SaveRows()
    {
        List<string> names = new List<string>();
        // Only rows named with the MenuTest prefix are kept, so saves that exist outside the test
        // do not change the compared list. Order is the list's child order.
        foreach (Transform t in W(EnumNGUIWindow.ContinueGame).Find(Panel + "ContinueSection/SaveGamesPanel/SaveGameList"))
            if (t.Find("GameName").GetComponent<UILabel>().text.StartsWith("MenuTest"))
                names.Add(t.Find("GameName").GetComponent<UILabel>().text);
        return names;
    }

    [Fact]
    public void TitleMenuButtonsOpenTheirWindowsAndExitQuits()
    {
        string[] buttons = { "btnNewGame", "btnContinueGame", "btnConnectToServer", "btnCreateWorld", "btnCredits", "btnOptions" };
        // Matched to buttons by index, so both arrays must keep the same length and order.
        EnumNGUIWindow[] windows = { EnumNGUIWindow.NewGame, EnumNGUIWindow.ContinueGame, EnumNGUIWindow.ConnectToServer, EnumNGUIWindow.CreateWorld, EnumNGUIWindow.Credits, EnumNGUIWindow.OptionsSelect };
        for (int i = 0; i < buttons.Length; i++)
        {
            Click(EnumNGUIWindow.TitleMenu, buttons[i]);
            Assert.False(IsOpen(EnumNGUIWindow.TitleMenu));
            Assert.True(IsOpen(windows[i]), windows[i].ToString());
            // Closing the opened window and reopening the title menu puts each loop pass back at
            // the same start.
            wm.Close(windows[i].ToString());
            wm.Open(EnumNGUIWindow.TitleMenu.ToString(), true);
        }
        Click(EnumNGUIWindow.TitleMenu, "btnExit");
        // Exit is checked last, because after it the title menu is no longer usable.
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void AudioSlidersAndPlayerSkinStoreTheirPrefs()
    {
        Click(EnumNGUIWindow.TitleMenu, "btnOptions");
        Click(EnumNGUIWindow.OptionsSelect, "btnAudio");
        // Setting sliderValue in code is expected to fire the same change handlers a drag would,
        // with no frame or Ok needed.
        Get<UISlider>(EnumNGUIWindow.OptionsAudio, "sldOverallVol").sliderValue = 0.559f;
        Get<UISlider>(EnumNGUIWindow.OptionsAudio, "sldMusicVol").sliderValue = 0.25f;

        Assert.Equal(0.559f, GamePrefs.GetFloat(EnumGamePrefs.OptionsOverallAudioVolumeLevel), 3);
        Assert.Equal(0.559f, AudioListener.volume, 3);
        // The label drops the fraction: 0.559 × 100 = 55.9 is shown as "55%", not "56%".
        Assert.Equal("55%", Get<UILabel>(EnumNGUIWindow.OptionsAudio, "lblOveralValue").text);
        Assert.Equal("25%", Get<UILabel>(EnumNGUIWindow.OptionsAudio, "lblMusicValue").text);
        Click(EnumNGUIWindow.OptionsAudio, "btnOk");

        Click(EnumNGUIWindow.OptionsSelect, "btnPlayer");
        Click(EnumNGUIWindow.OptionsPlayer, "cbxFemaleSkin2");
        // Picking one skin box unchecks the others, so they act as one group.
        Assert.False(Get<UICheckbox>(EnumNGUIWindow.OptionsPlayer, "cbxMaleSkin1").isChecked);
        Click(EnumNGUIWindow.OptionsPlayer, "btnOk");
        Assert.True(IsOpen(EnumNGUIWindow.OptionsSelect));
        Assert.Equal("playerFemale", GamePrefs.GetString(EnumGamePrefs.OptionsPlayerModel));
        Assert.Equal("Player/Female/Player_female_2", GamePrefs.GetString(EnumGamePrefs.OptionsPlayerModelTexture));
    }

    [Fact]
    public void GraphicsOkWritesTheScreenSettingsAndPrefs()
    {
        Click(EnumNGUIWindow.TitleMenu, "btnOptions");
        Click(EnumNGUIWindow.OptionsSelect, "btnGraphics");
        Get<UISlider>(EnumNGUIWindow.OptionsGraphics, "sldChunkViewDistance").sliderValue = 0.5f;
        Get<UISlider>(EnumNGUIWindow.OptionsGraphics, "sldFOV").sliderValue = 0.5f;
        Get<UIPopupList>(EnumNGUIWindow.OptionsGraphics, "popResolution").selection = "1920 x 1080";
        Get<UIPopupList>(EnumNGUIWindow.OptionsGraphics, "popAA").selection = "4x";
        Get<UIPopupList>(EnumNGUIWindow.OptionsGraphics, "popShadows").selection = "High";
        Get<UICheckbox>(EnumNGUIWindow.OptionsGraphics, "cbxReflectiveWater").isChecked = false;
        Click(EnumNGUIWindow.OptionsGraphics, "btnOk");

        // The asserted values are what Ok stores for these picks: view slider 0.5 gives 10, FOV
        // slider 0.5 gives 70, "4x" gives 2 and "High" gives 3.
        Assert.Equal(10, GamePrefs.GetInt(EnumGamePrefs.OptionsChunksViewDim));
        Assert.Equal(70, GamePrefs.GetInt(EnumGamePrefs.OptionsFieldOfView));
        Assert.Equal(1920, PlayerPrefs.GetInt("Screenmanager Resolution Width"));
        Assert.Equal(1080, Screen.height);
        Assert.Equal(2, GamePrefs.GetInt(EnumGamePrefs.OptionsAA));
        Assert.Equal(3, GamePrefs.GetInt(EnumGamePrefs.OptionsShadowDistance));
        Assert.False(GamePrefs.GetBool(EnumGamePrefs.OptionsReflectiveWater));
        Assert.True(IsOpen(EnumNGUIWindow.OptionsSelect));
    }

    [Fact]
    public void ControlsStoreTheMouseAndTheKeyBindingWindowSavesBindings()
    {
        Click(EnumNGUIWindow.TitleMenu, "btnOptions");
        Click(EnumNGUIWindow.OptionsSelect, "btnControls");
        // Flipping the current value guarantees a change, whatever the invert setting was before.
        bool invert = !GamePrefs.GetBool(EnumGamePrefs.OptionsInvertMouse);
        Get<UISlider>(EnumNGUIWindow.OptionsControls, "sldMouseSensitivity").sliderValue = 0.3f;
        Get<UICheckbox>(EnumNGUIWindow.OptionsControls, "cbxInvertMouse").isChecked = invert;
        Click(EnumNGUIWindow.OptionsControls, "btnOk");
        // A sensitivity slider value of 0.3 is stored as 3.
        Assert.Equal(3, GamePrefs.GetInt(EnumGamePrefs.OptionsMouseSensitivity));
        Assert.Equal(invert, GamePrefs.GetBool(EnumGamePrefs.OptionsInvertMouse));

        Click(EnumNGUIWindow.OptionsSelect, "btnControls");
        // The second "btnControls" belongs to the controls window and opens the key binding
        // window.
        Click(EnumNGUIWindow.OptionsControls, "btnControls");
        Assert.True(wm.IsWindowOpen(DefaultWindow.WindowName));
        KeyCode old = CustomInputs.Instance.inputKey[0];
        try
        {
            // The binding button is labelled with the key it holds. Pressing it starts a rebind,
            // and the UpArrow held for one frame becomes the new key.
            Press(old.ToString());
            Input.SetKey(KeyCode.UpArrow, true);
            Player.Frame(0.02f);
            Input.SetKey(KeyCode.UpArrow, false);
            Press("Done");
            Assert.True(IsOpen(EnumNGUIWindow.OptionsControls));
            // Done writes the binding to PlayerPrefs under "Input " plus the input's name.
            Assert.Equal((int)KeyCode.UpArrow, PlayerPrefs.GetInt("Input " + CustomInputs.InputNames[0]));
            // The next start binds it: held, it is the Forward input.
            StartTests.StartClient();
            Input.SetKey(KeyCode.UpArrow, true);
            Player.Frame(0.02f);
            Assert.True(CustomInputs.Instance.isInput[0]);
        }
        finally
        {
            // Restoring and saving the old key keeps a rebound Forward key from carrying into
            // later tests and runs.
            CustomInputs.Instance.inputKey[0] = old;
            CustomInputs.Instance.SaveInputs();
        }
    }

    [Fact]
    public void NewGameListsTheModesWorldsChecksTheNameAndStartsTheServer()
    {
        World("MenuTestSurvivalOnly", "Survival", true);
        Click(EnumNGUIWindow.TitleMenu, "btnNewGame");
        // The setter only changes the selection. The frame lets the NewGame window apply the mode
        // and rebuild its rows before the asserts.
        Get<UIPopupList>(EnumNGUIWindow.NewGame, Panel + "popGameMode").selection = "Deathmatch";
        Player.Frame(0.02f);
        Assert.Equal("GameModeDeathmatch", GamePrefs.GetString(EnumGamePrefs.GameMode));
        Assert.Equal(new GameModeDeathmatch().GetSupportedGamePrefsInfo().GetLength(0), Rows(EnumNGUIWindow.NewGame).Count);
        Transform levels = W(EnumNGUIWindow.NewGame).Find(LevelList);
        // The Survival-only world is absent once Deathmatch is picked.
        Assert.Null(levels.Find("MenuTestSurvivalOnly"));
        // The level list is opened with its popup button before an entry can be clicked.
        Click(EnumNGUIWindow.NewGame, Panel + "NewSection/LevelSelect/Popup Button");
        Click(levels.Find("Default/Label"));
        Assert.Equal("Default", GamePrefs.GetString(EnumGamePrefs.GameWorld));

        UIInput name = Get<UIInput>(EnumNGUIWindow.NewGame, Panel + "NewSection/GameNameOption/TextBox/Input");
        Transform start = W(EnumNGUIWindow.NewGame).Find("btnStart");
        Type(name, "a#");
        // "a#" is rejected for its "#", and the start button hides until a valid name is typed.
        Assert.Equal("No special characters allowed", Get<UILabel>(EnumNGUIWindow.NewGame, Panel + "NewSection/lblDuplicateGameName").text);
        Assert.False(start.gameObject.activeSelf);
        Type(name, "MenuTestGame");
        Assert.True(start.gameObject.activeSelf);
        // The save folder for the chosen name is recorded before starting, so Dispose removes what
        // the start writes.
        made.Add(WorldUtils.GetSaveGameDir());

        Click(start);
        Assert.True(File.Exists(WorldUtils.GetSaveGameDir() + "/gameOptions.sdf"));
        Assert.True(Network.isServer);
        Assert.False(IsOpen(EnumNGUIWindow.NewGame));
        // A started game leaves a pending level load and a progress dialog in place of the NewGame
        // window.
        Assert.NotNull(ConnectionManager.LevelLoadOperation);
        Assert.True(wm.IsWindowOpen(ProgressDialog.DefaultWindowId));
    }

    [Fact]
    public void ContinueGameSelectsTheNewestLoadsOptionsDeletesAndStarts()
    {
        // Mode id 1 is stored as GameModeDeathmatch. The older save holds FragLimit 5 and the
        // newer one 25.
        string older = SaveGame("MenuTestOlder", 1, DateTime.UtcNow.AddDays(-2), 5);
        SaveGame("MenuTestNewer", 1, DateTime.UtcNow.AddDays(1), 25);
        Click(EnumNGUIWindow.TitleMenu, "btnContinueGame");
        // Opening the window selects the newest save and loads its name, mode and options into
        // GamePrefs.
        Assert.Equal("MenuTestNewer", GamePrefs.GetString(EnumGamePrefs.GameName));
        Assert.Equal("GameModeDeathmatch", GamePrefs.GetString(EnumGamePrefs.GameMode));
        Assert.Equal(25, GamePrefs.GetInt(EnumGamePrefs.FragLimit));

        foreach (Transform row in W(EnumNGUIWindow.ContinueGame).Find(Panel + "ContinueSection/SaveGamesPanel/SaveGameList"))
            if (row.Find("GameName").GetComponent<UILabel>().text == "MenuTestOlder")
                Click(row.Find("Sprite"));
        Assert.Equal("MenuTestOlder", GamePrefs.GetString(EnumGamePrefs.GameName));
        Assert.Equal(5, GamePrefs.GetInt(EnumGamePrefs.FragLimit));

        Click(EnumNGUIWindow.ContinueGame, "btnDelete");
        Click(EnumNGUIWindow.ContinueGame, "pnlConfirm/btnConfirm");
        // Confirming removes the folder, and the selection falls back to the one remaining test
        // save.
        Assert.False(Directory.Exists(older));
        Assert.Equal(new List<string> { "MenuTestNewer" }, SaveRows());
        Assert.Equal("MenuTestNewer", GamePrefs.GetString(EnumGamePrefs.GameName));

        Click(EnumNGUIWindow.ContinueGame, "btnStart");
        Assert.True(Network.isServer);
        Assert.False(IsOpen(EnumNGUIWindow.ContinueGame));
    }

    [Fact]
    public void CreateWorldHidesItsControlsAndBackReturnsToTheTitleMenu()
    {
        Click(EnumNGUIWindow.TitleMenu, "btnCreateWorld");
        // With world creation unavailable, only the notice shows; the start button and world list
        // stay hidden.
        Assert.True(W(EnumNGUIWindow.CreateWorld).Find("lblNoCreateWorld").gameObject.activeSelf);
        Assert.False(W(EnumNGUIWindow.CreateWorld).Find("btnStart").gameObject.activeSelf);
        Assert.False(W(EnumNGUIWindow.CreateWorld).Find("lstWorlds").gameObject.activeSelf);
        Click(EnumNGUIWindow.CreateWorld, "btnBack");
        Assert.True(IsOpen(EnumNGUIWindow.TitleMenu));
        Assert.False(IsOpen(EnumNGUIWindow.CreateWorld));
    }

    [Fact]
    public void VersionCheckShowsANewerVersionAndOnOkSignsIn()
    {
        wm.Close(EnumNGUIWindow.TitleMenu.ToString());
        wm.Open(EnumNGUIWindow.CheckingVersion.ToString(), true);
        // Text after "#" in the reply is shown as the newer version.
        PlayerDataSaver.sCheckVersionResult = "OK#1.2";
        Player.Frame(0.02f);
        Assert.Equal("A newer version is available:\n1.2", Get<UILabel>(EnumNGUIWindow.CheckingVersion, "lblText").text);
        // A plain OK reply closes the version window and brings back the title menu.
        PlayerDataSaver.sCheckVersionResult = PlayerDataSaver.OK;
        Player.Frame(0.02f);
        Assert.False(IsOpen(EnumNGUIWindow.CheckingVersion));
        Assert.True(IsOpen(EnumNGUIWindow.TitleMenu));
    }

    [Fact]
    public void MyAccountShowsTheSignInAndStartReturnsToTheTitleMenu()
    {
        // Cleared so the account window shows a signed-in user rather than a stored login result.
        NGuiWdwAccountSteam.sLoginResult = null;
        Click(EnumNGUIWindow.TitleMenu, "btnOptions");
        Click(EnumNGUIWindow.OptionsSelect, "btnMyAccount");
        Assert.True(IsOpen(EnumNGUIWindow.AccountSteam));
        Assert.Equal("Logged in as " + GamePrefs.GetString(EnumGamePrefs.PlayerName), Get<UILabel>(EnumNGUIWindow.AccountSteam, "lblFeedback").text);
        Click(EnumNGUIWindow.AccountSteam, "btnStart");
        Assert.True(IsOpen(EnumNGUIWindow.TitleMenu));
    }

    [Fact]
    public void LicenceOkReturnsToTheTitleMenu()
    {
        LicenseWindow licence = new LicenseWindow();
        // The licence window is registered under its class name before it can be opened.
        wm.Add(LicenseWindow.ClassName, licence);
        wm.Close(EnumNGUIWindow.TitleMenu.ToString());
        wm.Open(licence, true);
        Press("Ok");
        Assert.False(licence.IsOpen);
        Assert.True(IsOpen(EnumNGUIWindow.TitleMenu));
    }

    [Fact]
    public void ServerErrorShowsTheMessageBoxAndOkReturnsToTheTitleMenu()
    {
        // A server already runs here; no level load follows it.
        UnityEngine.Object.DestroyImmediate(ConnectionManager.Instance.gameObject);
        // Holding the network as a server makes the menu's own server start fail, and that failure
        // opens the error box.
        Network.InitializeServer(4, 26999, false);
        Click(EnumNGUIWindow.TitleMenu, "btnNewGame");
        GamePrefs.Set(EnumGamePrefs.GameWorld, "Default");
        GamePrefs.Set(EnumGamePrefs.GameName, "MenuTestError");
        // Validating the chosen name makes btnStart visible, which the click that follows needs.
        W(EnumNGUIWindow.NewGame).Find("GameOptionsPanel").GetComponent<MonoGameOptionPanel>().ValidateGameName();
        made.Add(WorldUtils.GetSaveGameDir());
        Click(EnumNGUIWindow.NewGame, "btnStart");
        MainMenuWindow box = wm.GetWindow<MainMenuWindow>(MainMenuWindow.ID);
        Assert.True(box.IsOpen);
        // The error text is kept apart from the title, which ends in ": ".
        Assert.Equal("Error initialising server: ", box.title);
        Assert.Equal(NetworkConnectionError.AlreadyConnectedToAnotherServer.ToString(), box.error);
        Press("OK");
        Assert.False(box.IsOpen);
        Assert.True(IsOpen(EnumNGUIWindow.TitleMenu));
    }

    [Fact]
    public void GameNameCheckShowsTheFirstReasonItFails()
    {
        World("MenuTestNoHeader", "Survival", false);
        SaveGame("MenuTestTaken", 0, DateTime.UtcNow.AddDays(-5), 20);
        Click(EnumNGUIWindow.TitleMenu, "btnNewGame");
        MonoGameOptionPanel panel = W(EnumNGUIWindow.NewGame).Find("GameOptionsPanel").GetComponent<MonoGameOptionPanel>();
        // Each row is name, world, then the expected message, or null for a name that passes. Each
        // failing row breaks only one check, so the test shows which reason is reported.
        string[,] cases =
        {
            { " ", "Default", "Empty" }, { "Default", "Default", "'Default' not allowed" }, { "MenuTestTaken", "Default", "Game already exists" },
            { "Fine", "MenuTestNoHeader", "Can't play this level" }, { "a.b", "Default", "No special characters allowed" }, { "Fine Game 2", "Default", null }
        };
        for (int i = 0; i < cases.GetLength(0); i++)
        {
            GamePrefs.Set(EnumGamePrefs.GameWorld, cases[i, 1]);
            GamePrefs.Set(EnumGamePrefs.GameName, cases[i, 0]);
            // The return value, the start button's visibility and the label must all agree on each
            // case.
            Assert.Equal(cases[i, 2] == null, panel.ValidateGameName());
            Assert.Equal(cases[i, 2] == null, W(EnumNGUIWindow.NewGame).Find("btnStart").gameObject.activeSelf);
            if (cases[i, 2] != null)
                Assert.Equal(cases[i, 2], Get<UILabel>(EnumNGUIWindow.NewGame, Panel + "NewSection/lblDuplicateGameName").text);
        }
    }

    [Fact]
    public void EachModeGivesARowPerSupportedPrefThatStoresItsPickAndResetRestoresTheDefaults()
    {
        Click(EnumNGUIWindow.TitleMenu, "btnNewGame");
        UIPopupList modes = Get<UIPopupList>(EnumNGUIWindow.NewGame, Panel + "popGameMode");
        foreach (GameMode gm in GameMode.AvailGameModes)
        {
            // Modes are picked by their localized display name, not by type name.
            modes.selection = Localization.Localize(gm.GetName());
            Player.Frame(0.02f);
            object[,] info = gm.GetSupportedGamePrefsInfo();
            List<EnumGamePrefs> rows = Rows(EnumNGUIWindow.NewGame);
            // The row count must equal the mode's supported prefs, and each of them must have a
            // row; their order is not checked.
            Assert.Equal(info.GetLength(0), rows.Count);
            for (int i = 0; i < info.GetLength(0); i++)
                Assert.Contains((EnumGamePrefs)info[i, 0], rows);
            Assert.Equal(gm.GetType().Name, GamePrefs.GetString(EnumGamePrefs.GameMode));
        }
        modes.selection = "Deathmatch";
        Player.Frame(0.02f);
        // Picks are stored as values: "5 Minutes" gives 5, "Off" gives false and "Hard" gives 3.
        RowPopup(EnumGamePrefs.MatchLength).selection = "5 Minutes";
        RowPopup(EnumGamePrefs.FriendlyFire).selection = "Off";
        RowPopup(EnumGamePrefs.GameDifficulty).selection = "Hard";
        Assert.Equal(5, GamePrefs.GetInt(EnumGamePrefs.MatchLength));
        Assert.False(GamePrefs.GetBool(EnumGamePrefs.FriendlyFire));
        Assert.Equal(3, GamePrefs.GetInt(EnumGamePrefs.GameDifficulty));

        // Reset puts both the pref and the popup text back to the defaults, for example
        // MatchLength 10 shown as "10 Minutes".
        Click(EnumNGUIWindow.NewGame, "btnResetGameOptions");
        Assert.Equal(10, GamePrefs.GetInt(EnumGamePrefs.MatchLength));
        Assert.Equal("10 Minutes", RowPopup(EnumGamePrefs.MatchLength).selection);
        Assert.True(GamePrefs.GetBool(EnumGamePrefs.FriendlyFire));
    }

    [Fact]
    public void SavesAreListedNewestFirstWithoutHashNamesOrUnreadableHeaders()
    {
        SaveGame("MenuTestA", 0, DateTime.UtcNow.AddDays(-3), 20);
        SaveGame("MenuTestB", 2, DateTime.UtcNow.AddDays(2), 20);
        // Though newest, a name with "#" is left out, and so is a save whose main.ttw is not a
        // readable header.
        SaveGame("MenuTest#C", 0, DateTime.UtcNow.AddDays(3), 20);
        File.WriteAllText(Folder("Default/Saves/MenuTestBroken") + "/main.ttw", "not a header");
        Click(EnumNGUIWindow.TitleMenu, "btnContinueGame");
        Assert.Equal(new List<string> { "MenuTestB", "MenuTestA" }, SaveRows());
        // The first listed save, B with mode id 2, is selected, so the mode becomes
        // GameModeZombieHorde.
        Assert.Equal("GameModeZombieHorde", GamePrefs.GetString(EnumGamePrefs.GameMode));
    }

    [Fact]
    public void GameModePrefTakesAModeIdAsItsTypeName()
    {
        // An int id is stored as the mode's type name. The string "9" is kept as given, and so is
        // a type name.
        GamePrefs.Set(EnumGamePrefs.GameMode, 1);
        Assert.Equal("GameModeDeathmatch", GamePrefs.GetString(EnumGamePrefs.GameMode));
        GamePrefs.SetObject(EnumGamePrefs.GameMode, GamePrefs.Parse(EnumGamePrefs.GameMode, "2"));
        Assert.Equal("GameModeZombieHorde", GamePrefs.GetString(EnumGamePrefs.GameMode));
        GamePrefs.Set(EnumGamePrefs.GameMode, "9");
        Assert.Equal("9", GamePrefs.GetString(EnumGamePrefs.GameMode));
        GamePrefs.Set(EnumGamePrefs.GameMode, "GameModeSurvival");
        Assert.Equal("GameModeSurvival", GamePrefs.GetString(EnumGamePrefs.GameMode));
    }
}
