/*
 * Fills the menu scene's panels. Scenes.BuildMenu creates them as one hidden "wdw" panel per
 * window before calling Build, so every lookup by name here depends on that loop having run.
 * Window adds a panel's widgets through Scenes.Widget before its controller, and Slider and Radio
 * then find those widgets and point their NGUI messages at the panel or a receiver. One row
 * prefab, one level item and one save item are made once and handed to both the new game and
 * continue game option panels. The server browser window is built last.
 */
using UnityEngine;

/// <summary>
/// The menu windows as the menu scene holds them: each panel's children that its controller looks
/// up, the messages its sliders, popups and checkboxes send, and the game options panel of the new
/// and continue game windows with the rows and list entries it copies (kept under an inactive
/// "Prefabs" object, as the engine keeps prefabs out of the scene).
/// </summary>
public static class MenuWindows
{
    public static void Build(GameObject _root)
    {
        GameObject prefabs = Scenes.Child(_root, "Prefabs");
        prefabs.SetActive(false);

        Window<NGuiWdwOptionsSelect>(_root, EnumNGUIWindow.OptionsSelect, "btnGraphics", "btnAudio", "btnControls", "btnPlayer", "btnMyAccount", "btnBack");

        // The three slider names must match children that Window just created, because Slider
        // finds them by name.
        GameObject audio = Window<NGuiWdwOptionsAudio>(_root, EnumNGUIWindow.OptionsAudio, "btnOk", "lblOveralValue", "lblAmbienceValue", "lblMusicValue", "sldOverallVol", "sldAmbienceVol", "sldMusicVol");
        // Each call makes the slider send its function name to the audio panel, which carries
        // NGuiWdwOptionsAudio.
        Slider(audio, "sldOverallVol", "OnSliderOverallAudioChange");
        Slider(audio, "sldAmbienceVol", "OnSliderAmbientAudioChange");
        Slider(audio, "sldMusicVol", "OnSliderMusicAudioChange");

        GameObject graphics = Window<NGuiWdwOptionsGraphics>(_root, EnumNGUIWindow.OptionsGraphics, "btnOk", "lblViewDistance", "sldChunkViewDistance", "lblFOVValue", "sldFOV",
            "popResolution", "popAA", "popShadows", "cbxFullscreen", "cbxEnableImageEffects", "cbxReflectiveWater", "cbxDeferredLighting");
        Slider(graphics, "sldChunkViewDistance", "OnSliderViewDistanceChange");
        Slider(graphics, "sldFOV", "OnSliderFOVChange");

        GameObject controls = Window<NGuiWdwOptionsControls>(_root, EnumNGUIWindow.OptionsControls, "btnOk", "btnControls", "lblMouseSensitivityValue", "sldMouseSensitivity", "cbxInvertMouse");
        Slider(controls, "sldMouseSensitivity", "OnSliderMouseSensitivityChange");

        GameObject player = Window<NGuiWdwOptionsPlayer>(_root, EnumNGUIWindow.OptionsPlayer, "btnOk", "cbxMaleSkin1", "cbxMaleSkin2", "cbxFemaleSkin1", "cbxFemaleSkin2");
        // The panel is inactive at this point, so GetComponentsInChildren needs true to find the
        // four skin checkboxes. They form one group rooted at the panel and send no message.
        foreach (UICheckbox cbx in player.GetComponentsInChildren<UICheckbox>(true))
            Radio(cbx, player, null);

        // Both cbx paths nest under RadioButtonRoot: Widget creates that object for the first path
        // and finds it again for the second.
        GameObject create = Window<NGuiWdwCreateWorld>(_root, EnumNGUIWindow.CreateWorld, "btnStart", "btnBack", "RadioButtonRoot/cbxSelectWorld", "RadioButtonRoot/cbxCreateEmpty",
            "edtLevelName", "edtLevelDim", "lblNoCreateWorld", "lblName", "lblSize");
        // These two are the only checkboxes in this panel, so they form one group whose changes
        // reach the panel as OnCbxChanged.
        foreach (UICheckbox cbx in create.GetComponentsInChildren<UICheckbox>(true))
            Radio(cbx, create.transform.Find("RadioButtonRoot").gameObject, create);
        List<NGuiListWorlds>(create, "lstWorlds", ListItem(prefabs));

        // One row prefab with both a text box and a popup, shared by the new game and continue
        // game panels.
        GameObject row = Row(prefabs, "GameOptionRow", true, true);
        GameObject levelItem = LevelListItem(prefabs);
        GameObject saveItem = SaveGameListItem(prefabs);

        GameObject newGame = Window<NGuiWdwNewGame>(_root, EnumNGUIWindow.NewGame, "btnStart", "btnBack", "btnResetGameOptions");
        OptionsPanel(newGame, true, row, levelItem, saveItem);

        // pnlConfirm comes from the first nested path and holds the confirm and cancel buttons; it
        // starts hidden.
        GameObject cont = Window<NGuiWdwContinueGame>(_root, EnumNGUIWindow.ContinueGame, "btnStart", "btnBack", "btnDelete", "pnlConfirm/btnConfirm", "pnlConfirm/btnCancel");
        cont.transform.Find("pnlConfirm").gameObject.SetActive(false);
        OptionsPanel(cont, false, row, levelItem, saveItem);

        // The connect window's panel is filled separately, after the other windows.
        ServerBrowserWindow.Build(_root);
    }

    /// <summary>The window's panel with its widgets and its controller.</summary>
    static GameObject Window<T>(GameObject _root, EnumNGUIWindow _w, params string[] _children) where T : MonoBehaviour
    {
        // Children are made before the controller is added. The panel is inactive, so the
        // controller's Awake waits until the panel is shown.
        GameObject panel = _root.transform.Find("wdw" + _w).gameObject;
        foreach (string c in _children)
            Scenes.Widget(panel, c);
        panel.AddComponent<T>();
        return panel;
    }

    static void Slider(GameObject _panel, string _name, string _function)
    {
        // Must run after Window made the child: Find returns null for a missing name, and
        // GetComponent then throws.
        UISlider sld = _panel.transform.Find(_name).GetComponent<UISlider>();
        sld.eventReceiver = _panel;
        sld.functionName = _function;
    }

    /// <summary>One of a group of which only one is checked; it tells the receiver when it changes.</summary>
    static void Radio(UICheckbox _cbx, GameObject _group, GameObject _receiver)
    {
        _cbx.radioButtonRoot = _group.transform;
        // Every box in a group starts unchecked. With a null receiver, no OnCbxChanged message is
        // set.
        _cbx.startsChecked = false;
        if (_receiver != null)
        {
            _cbx.eventReceiver = _receiver;
            _cbx.functionName = "OnCbxChanged";
        }
    }

    internal static UILabel Label(GameObject _parent, string _name)
    {
        return Scenes.Child(_parent, _name).AddComponent<UILabel>();
    }

    internal static T List<T>(GameObject _parent, string _name, GameObject _item) where T : NGuiList
    {
        // Same shape as GameWindows.Grid: _name/GridPanel/UIGrid, with the list component on the
        // outer object.
        GameObject list = Scenes.Child(_parent, _name);
        Scenes.Child(Scenes.Child(list, "GridPanel"), "UIGrid", typeof(UIGrid));
        T l = list.AddComponent<T>();
        l.prefabListItem = _item.transform;
        return l;
    }

    /// <summary>A list entry: a checkbox row with its sprites and label.</summary>
    internal static GameObject ListItem(GameObject _prefabs)
    {
        GameObject item = Scenes.Child(_prefabs, "ListItem", typeof(UICheckbox), typeof(BoxCollider));
        Scenes.Child(item, "Background", typeof(UISprite));
        Scenes.Child(item, "Checkmark", typeof(UISprite));
        Label(item, "Label");
        return item;
    }

    /// <summary>A game option row: its title, and a text box and a popup list (the row shows the one its input type names).</summary>
    static GameObject Row(GameObject _parent, string _name, bool _textBox, bool _dropdown)
    {
        GameObject go = Scenes.Child(_parent, _name);
        MonoGameOptionRow row = go.AddComponent<MonoGameOptionRow>();
        row.title = Label(go, "Title");
        // An empty key array, not null.
        row.ValueLocalizationKeys = new string[0];
        if (_textBox)
        {
            // The text box path is TextBox/Input, carrying UIInput and
            // GameOptionRecursiveInputMono, with a Label child.
            GameObject input = Scenes.Child(Scenes.Child(go, "TextBox"), "Input", typeof(UIInput), typeof(GameOptionRecursiveInputMono));
            Label(input, "Label");
            row.textBox = input.GetComponent<UIInput>();
        }
        if (_dropdown)
        {
            GameObject popup = Scenes.Child(Scenes.Child(go, "Dropdown"), "Popup");
            Label(popup, "Label");
            row.dropdownList = popup.AddComponent<UIPopupList>();
            // The popup reports selections to the row object as OnSelectionChanged.
            row.dropdownList.eventReceiver = go;
            row.dropdownList.functionName = "OnSelectionChanged";
        }
        return go;
    }

    static GameObject LevelListItem(GameObject _prefabs)
    {
        GameObject item = Scenes.Child(_prefabs, "LevelListItem");
        GameObject label = Scenes.Child(item, "Label", typeof(UILabel), typeof(UIButtonColor), typeof(UIButtonMessage), typeof(UIDraggablePanelMouseScroll));
        // Clicking a level label sends LevelChanged; no target is set here.
        label.GetComponent<UIButtonMessage>().functionName = "LevelChanged";
        Scenes.Child(item, "Highlight", typeof(UISprite));
        return item;
    }

    static GameObject SaveGameListItem(GameObject _prefabs)
    {
        GameObject item = Scenes.Child(_prefabs, "SaveGameListItem");
        SaveGameRowMono row = item.AddComponent<SaveGameRowMono>();
        Scenes.Child(item, "Sprite", typeof(UISprite), typeof(UIButtonMessage), typeof(UIDraggablePanelMouseScroll));
        row.GameName = Label(item, "GameName");
        row.GameDate = Label(item, "GameDate");
        row.GameLevel = Label(item, "GameLevel");
        row.GameTime = Label(item, "GameTime");
        return item;
    }

    /// <summary>
    /// The options of a game: the mode popup, a row per option of the mode, the game name and the
    /// world list (new game), or the saved games (continue game).
    /// </summary>
    static void OptionsPanel(GameObject _wdw, bool _newGame, GameObject _row, GameObject _levelItem, GameObject _saveItem)
    {
        GameObject go = Scenes.Child(_wdw, "GameOptionsPanel");
        MonoGameOptionPanel p = go.AddComponent<MonoGameOptionPanel>();
        // One component serves both windows, and IsNewGameScreen tells which one it is in.
        p.IsNewGameScreen = _newGame;
        p.GameOption = _row;
        p.LevelListItem = _levelItem;
        p.SaveGameListItem = _saveItem;
        Scenes.Child(go, "GameOptionsList", typeof(UIGrid));

        // Mode changes go to the panel object as GameModeChanged.
        p.GameModeList = Scenes.Child(go, "popGameMode").AddComponent<UIPopupList>();
        p.GameModeList.eventReceiver = go;
        p.GameModeList.functionName = "GameModeChanged";
        p.LevelTitle = Label(go, "lblLevelTitle");
        p.levelPreview = Scenes.Child(go, "texLevelPreview").AddComponent<UITexture>();
        p.noPreviewImage = new Texture2D(1, 1);
        // DescriptionTitle and DescriptionContent must be set before any StaticRow call, since
        // StaticRow copies both onto each row it makes.
        p.DescriptionTitle = Label(go, "lblDescriptionTitle");
        p.DescriptionContent = Label(go, "lblDescriptionContent");
        p.LevelName = Label(go, "lblLevelName");
        p.LevelDescription = Label(go, "lblLevelDescription");
        // The mode row sits directly on the panel; the name and world rows go under NewSection.
        p.GameModeOption = StaticRow(go, "GameModeOption", EnumGamePrefs.GameMode, "goGameMode", false, p);

        GameObject section = Scenes.Child(go, "NewSection");
        p.NewSection = section.transform;
        p.GameNameOption = StaticRow(section, "GameNameOption", EnumGamePrefs.GameName, "goGameName", true, p);
        p.GameWorldOption = StaticRow(section, "GameWorldOption", EnumGamePrefs.GameWorld, "goGameWorld", false, p);
        GameObject levelSelect = Scenes.Child(section, "LevelSelect");
        // Clicking this button sends ToggleLevelList to the panel object; the LevelListBox beside
        // it starts hidden.
        GameObject popupButton = Scenes.Child(levelSelect, "Popup Button", typeof(UIButtonMessage));
        popupButton.GetComponent<UIButtonMessage>().target = go;
        popupButton.GetComponent<UIButtonMessage>().functionName = "ToggleLevelList";
        Label(popupButton, "Label");
        GameObject box = Scenes.Child(levelSelect, "LevelListBox");
        Scenes.Child(box, "Background");
        p.LevelList = Scenes.Child(Scenes.Child(box, "LevelListPanel", typeof(UIPanel)), "LevelList", typeof(UIGrid)).transform;
        box.SetActive(false);
        p.DuplicateGameName = Label(section, "lblDuplicateGameName").transform;

        // section is reused for the continue part, which holds only the saved game grid.
        section = Scenes.Child(go, "ContinueSection");
        p.ContinueSection = section.transform;
        p.SaveGameList = Scenes.Child(Scenes.Child(section, "SaveGamesPanel", typeof(UIPanel)), "SaveGameList", typeof(UIGrid)).transform;
    }

    /// <summary>A row of the panel itself: the game's mode, name or world, with a text box only for the name.</summary>
    static MonoGameOptionRow StaticRow(GameObject _parent, string _name, EnumGamePrefs _pref, string _titleKey, bool _textBox, MonoGameOptionPanel _panel)
    {
        // Built without a popup. The text box is made only when _textBox is true, as for the name
        // row.
        MonoGameOptionRow row = Row(_parent, _name, _textBox, false).GetComponent<MonoGameOptionRow>();
        row.GameOption = _pref;
        row.ValueType = GOValueType.String;
        row.InputType = _textBox ? GOInputType.Textbox : GOInputType.Dropdown;
        row.TitleLocalizationKey = _titleKey;
        // The description key is the title key plus "Desc"; for example, goGameName gives
        // goGameNameDesc.
        row.DescriptionLocalizationKey = _titleKey + "Desc";
        row.DescriptionTitle = _panel.DescriptionTitle;
        row.DescriptionContent = _panel.DescriptionContent;
        return row;
    }
}
