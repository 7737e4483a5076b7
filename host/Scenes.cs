using System;
using System.Collections.Generic;
using ManagedSteam;
using UnityEngine;

/// <summary>
/// The game's scenes, as the engine's scene files would hold them: each is a method that creates
/// the scene's objects.
/// </summary>
public static class Scenes
{
    public const string SplashScene = "SceneSplash";
    public const string MenuScene = "SceneIntro";

    /// <summary>
    /// The children of each menu window that its controller (NGuiWdw + window name) looks up. The
    /// prefix gives the widget: btn button, lbl label, sld slider, cbx checkbox, pop popup list,
    /// edt text input; a '/' nests.
    /// </summary>
    public static readonly Dictionary<EnumNGUIWindow, string[]> WindowChildren = new Dictionary<EnumNGUIWindow, string[]>
    {
        { EnumNGUIWindow.TitleMenu, new[] { "btnNewGame", "btnContinueGame", "btnConnectToServer", "btnCreateWorld", "btnExit", "btnCredits", "btnOptions" } },
        { EnumNGUIWindow.AccountSteam, new[] { "btnStart", "btnExit", "btnWebsite", "lblFeedback" } },
        { EnumNGUIWindow.CheckingVersion, new[] { "btnStart", "btnWebsite", "lblText" } },
    };

    /// <summary>The controller of each of those windows.</summary>
    static readonly Dictionary<EnumNGUIWindow, Type> WindowControllers = new Dictionary<EnumNGUIWindow, Type>
    {
        { EnumNGUIWindow.TitleMenu, typeof(NGuiWdwTitleMenu) },
        { EnumNGUIWindow.AccountSteam, typeof(NGuiWdwAccountSteam) },
        { EnumNGUIWindow.CheckingVersion, typeof(NGuiWdwCheckingVersion) },
    };

    public static void RegisterAll()
    {
        Player.RegisterScene(SplashScene, BuildSplash);
        Player.RegisterScene(MenuScene, BuildMenu);
        Player.RegisterScene(GameConstants.cGameSceneName, BuildGame);
    }

    /// <summary>The splash panel, and the objects that live through every scene.</summary>
    public static void BuildSplash()
    {
        GameObject root = new GameObject("UI Root");
        GameObject panel = Child(root, "wdwSplashScreen", typeof(UIPanel), typeof(NGuiPanelFade));
        Child(panel, "lblSplash", typeof(UILabel));
        new GameObject("SplashScreen").AddComponent<SplashScreenScript>().wdwSplashScreen = panel.transform;

        Persistent<SteamInterface>();
        Persistent<Authenticator>();
        Persistent<ConnectionManager>();
        Persistent<CustomInputs>();
        Persistent<BackgroundMusicMono>().backgroundMusicClip = Resources.Load<AudioClip>("Sounds/Music/backgroundmusic");
    }

    /// <summary>The menu: MainMenuMono, both window managers, one hidden panel per window, the labels.</summary>
    public static void BuildMenu()
    {
        GameObject menu = new GameObject("MainMenu");
        menu.AddComponent<GUIWindowManager>();
        menu.AddComponent<MainMenuMono>();

        GameObject root = new GameObject("UI Root");
        root.AddComponent<NGUIWindowManager>();
        foreach (EnumNGUIWindow w in Enum.GetValues(typeof(EnumNGUIWindow)))
        {
            GameObject panel = Child(root, "wdw" + w, typeof(UIPanel));
            string[] children;
            if (WindowChildren.TryGetValue(w, out children))
            {
                foreach (string c in children)
                    Widget(panel, c);
                panel.AddComponent(WindowControllers[w]);
            }
            panel.SetActive(false);
        }
        // The credits: a placeholder text, and a back button that loads the menu again, whose
        // start opens the title menu.
        GameObject credits = root.transform.Find("wdw" + EnumNGUIWindow.Credits).gameObject;
        Child(credits, "lblCredits", typeof(UILabel)).GetComponent<UILabel>().text = "Credits";
        Child(credits, "btnBack", typeof(BoxCollider), typeof(LoadLevelOnClick)).GetComponent<LoadLevelOnClick>().levelName = MenuScene;
        Child(root, "lblCopyright", typeof(UILabel));
        Child(root, "lblVersion", typeof(UILabel));
        MenuWindows.Build(root);
    }

    /// <summary>The game scene: its managers; GameManager starts the world.</summary>
    public static void BuildGame()
    {
        GameObject game = new GameObject("GameManager");
        game.AddComponent<GUIWindowManager>();
        game.AddComponent<GameManager>();
        game.AddComponent<GUIInGame>();
        game.AddComponent<SelectionBoxManager>();
        GameWindows.Build(new GameObject("UI Root"));
        // The sky, sun and moon, border box and border planes that WorldGameObject finds and
        // WorldEnvironment moves and colours; its planes are copies of a drawn plane.
        GameObject sunAndMoon = new GameObject("SunAndMoon");
        Drawn(sunAndMoon, "PlaneMoon");
        Drawn(sunAndMoon, "PlaneSun");
        GameObject lights = new GameObject("SunAndMoonLight");
        Child(lights, "LightSun", typeof(Light));
        Child(lights, "LightMoon", typeof(Light));
        GameObject sky = new GameObject("Sky");
        Drawn(sky, "Clouds");
        Drawn(sky, "Horizon");
        Drawn(null, "BorderCube").AddComponent<RenderCube>();
        new GameObject("BorderPlanes");
        WorldGameObject wgo = game.AddComponent<WorldGameObject>();
        wgo.prefabWorldPlane = wgo.prefabSkyPlane = Drawn(null, "Plane").transform;
        wgo.materialWaterPlane = new Material(Shader.Find("Diffuse"));
        wgo.materialGroundPlane = new Material(Shader.Find("Diffuse"));
    }

    static GameObject Drawn(GameObject _parent, string _name)
    {
        GameObject go = _parent == null ? new GameObject(_name) : Child(_parent, _name);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        return go;
    }

    static T Persistent<T>() where T : SingletonMonoBehaviour<T>
    {
        T t = new GameObject(typeof(T).Name).AddComponent<T>();
        t.IsPersistant = true;
        return t;
    }

    internal static void Widget(GameObject _panel, string _path)
    {
        GameObject parent = _panel;
        string[] parts = _path.Split('/');
        for (int i = 0; i < parts.Length - 1; i++)
        {
            Transform t = parent.transform.Find(parts[i]);
            parent = (t != null) ? t.gameObject : Child(parent, parts[i]);
        }
        string name = parts[parts.Length - 1];
        switch (name.Substring(0, 3))
        {
            case "btn": Child(parent, name, typeof(NGuiButtonOnClickHandler), name == "btnWebsite" ? typeof(NGuiButtonWWW) : null); break;
            case "lbl": Child(parent, name, typeof(UILabel)); break;
            case "sld": Child(parent, name, typeof(UISlider)); break;
            case "cbx": Child(parent, name, typeof(UICheckbox)); break;
            case "pop": Child(parent, name, typeof(UIPopupList)); break;
            case "edt": Child(parent, name, typeof(UIInput)); break;
            default: Child(parent, name); break;
        }
    }

    internal static GameObject Child(GameObject _parent, string _name, params Type[] _components)
    {
        GameObject go = new GameObject(_name);
        go.transform.parent = _parent.transform;
        foreach (Type c in _components)
            if (c != null)
                go.AddComponent(c);
        return go;
    }

    /// <summary>The Steam stand-in's account is the one of the player name setting.</summary>
    public static void SignInSteamAccount()
    {
        if (Steam.Instance != null)
            Steam.Instance.Friends.SetPersonaName(GamePrefs.GetString(EnumGamePrefs.PlayerName));
    }
}
