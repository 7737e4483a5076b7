/*
 * Sets up the main menu scene. Awake logs build info, registers the first windows with the scene's
 * GUIWindowManager, reads command-line options into GamePrefs once per process, and applies the
 * saved screen resolution and audio volume. A successful dedicated-server option starts the
 * network server and clears updateGame, so Start and Update do nothing. Otherwise Start registers
 * the remaining menu panels and begins a Steam login; its callback opens a window or follows a
 * lobby or IP connect request taken from the command line. Update shows a progress dialog while
 * ConnectionManager reports a level load, and quitting saves prefs and player data.
 */
using System;
using System.Xml;
using System.IO;
using UnityEngine;
using ManagedSteam.SteamTypes;
using ManagedSteam;
using ManagedSteam.CallbackStructures;

/// <summary>
/// Implements the message box callback so that pressing OK returns to the title menu.
/// </summary>
public class MainMenuMono : MonoBehaviour, IGUIWindowMessageBoxCallback
{
    /// <summary>
    /// Found in the scene during Awake and used by every other method; without a GUIWindowManager
    /// in the scene, the Add calls in Awake fail.
    /// </summary>
    private GUIWindowManager windowManager;
    private MainMenuWindow wdwMainMenu;
    private GUIWindow wdwCheckForPatches;
    /// <summary>
    /// Registered in Awake and filled each frame by Update while a level is loading.
    /// </summary>
    private ProgressDialog wdwLoading;

    public GUISkin gameGUISkin;
    /// <summary>
    /// Starts true in Awake and is cleared only when the dedicated server starts; while false,
    /// Start and Update return at once and no menu UI is built.
    /// </summary>
    private bool updateGame;

    // Used for the Steam match start params
    private bool ConnectLobby;
    /// <summary>
    /// Parsed from the argument after +connect_lobby and read by the login callback only when
    /// ConnectLobby is true.
    /// </summary>
    private ulong LobbyID;
    private bool ConnectIP;

    /// <summary>
    /// Host and port come from a "host:port" argument after +connect and are used only when
    /// ConnectIP is true.
    /// </summary>
    private string IP;
    private int Port;

    /// <summary>
    /// Static, so it keeps its value when this scene loads again in the same process, and the
    /// second Awake skips all argument parsing.
    /// </summary>
    private static bool bArgsAlreadyParsed = false;


    protected void Awake()
    {
        // The log line shows the build and whether the OS is 32 or 64 bit.
        string message = "Version: Alpha 5";
        message += ", OS: Windows";
        if (GameConstants.IsOS32Bit)
        {
            message += " 32 Bit";
        }
        else
        {
            message += " 64 Bit";
        }
        Debug.Log(message);
        Debug.Log("Last played version: " + GamePrefs.GetString(EnumGamePrefs.GameVersion));
        // The current version is stored after the old one is logged, so the next run reports this
        // build as last played.
        GamePrefs.Set(EnumGamePrefs.GameVersion, "Alpha 5");

        // Instance fields are reset on every Awake, but parsing below runs only once per process,
        // so a lobby or IP connect request acts only on the first load of this scene.
        ConnectLobby = false;
        ConnectIP = false;
        StartCoroutine(SteamMasterServer.SetUpNAT());

        GameUtils.ReloadGameSettings();

        // Only these three windows exist before Start; the other panels are added there.
        this.windowManager = (GUIWindowManager)UnityEngine.Object.FindObjectOfType(typeof(GUIWindowManager));
        this.wdwMainMenu = new MainMenuWindow(this);
        this.windowManager.Add(MainMenuWindow.DefaultWindowId, this.wdwMainMenu);
        this.wdwLoading = new ProgressDialog();
        this.windowManager.Add(ProgressDialog.DefaultWindowId, this.wdwLoading);
        this.wdwCheckForPatches = new NGuiWindowPanel(EnumNGUIWindow.CheckingVersion);
        this.windowManager.Add(EnumNGUIWindow.CheckingVersion.ToString(), this.wdwCheckForPatches);
        this.updateGame = true;

        // don't process the command line more than once
        if (!bArgsAlreadyParsed)
        {
            bArgsAlreadyParsed = true;
            string[] args = System.Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                // Each option has the form name=value, and the value is the text after the first
                // '='. When int.TryParse fails it sets the out variable to 0, not to the default
                // given above, so "-port=abc" stores port 0.
                if (args[i].StartsWith("-port="))
                {
                    int port = GameConstants.DefaultServerPort;
                    int.TryParse(args[i].Substring(args[i].IndexOf('=') + 1), out port);
                    GamePrefs.Set(EnumGamePrefs.ServerPort, port);
                }
                else if (args[i].StartsWith("-ip="))
                {
                    GamePrefs.Set(EnumGamePrefs.ServerIP, args[i].Substring(args[i].IndexOf('=') + 1));
                }
                else if (args[i].StartsWith("-maxplayers="))
                {
                    // In the same way, "-maxplayers=abc" stores 0, not 8.
                    int len = 8;
                    int.TryParse(args[i].Substring(args[i].IndexOf('=') + 1), out len);
                    GamePrefs.Set(EnumGamePrefs.ServerMaxPlayerCount, len);
                }
                else if (args[i].StartsWith("-gamemode="))
                {
                    int gamemode = 0;
                    int.TryParse(args[i].Substring(args[i].IndexOf('=') + 1), out gamemode);
                    GamePrefs.Set(EnumGamePrefs.GameMode, gamemode);
                }
                else if (args[i].StartsWith("-difficulty="))
                {
                    int difficulty = 0;
                    int.TryParse(args[i].Substring(args[i].IndexOf('=') + 1), out difficulty);
                    // A difficulty outside 1 to 9, including the 0 from an unparsable value,
                    // leaves the stored pref unchanged.
                    if (difficulty >= 1 && difficulty <= 9)
                    {
                        GamePrefs.Set(EnumGamePrefs.GameDifficulty, difficulty);
                    }
                }
                else if (args[i].StartsWith("-name="))
                {
                    // Name and world values are trimmed; port and ip values are not.
                    GamePrefs.Set(EnumGamePrefs.GameName, args[i].Substring(args[i].IndexOf('=') + 1).Trim());
                }
                else if (args[i].StartsWith("-world="))
                {
                    GamePrefs.Set(EnumGamePrefs.GameWorld, args[i].Substring(args[i].IndexOf('=') + 1).Trim());
                }
                else if (args[i].StartsWith("-configfile="))
                {
                    // Split keeps only the text between the first and second '=', so
                    // "-configfile=a=b" yields "a".
                    string text = args[i].Split(new char[] { '=' })[1];
                    // A name without a dot gets ".xml", and a name without a slash is placed under
                    // the launcher path, so "server" becomes launcher path + "/server.xml".
                    if (!text.Contains("."))
                        text += ".xml";
                    if (!text.Contains("/") && !text.Contains("\\"))
                        text = GameUtils.GetLauncherPath() + "/" + text;
                    XmlDocument xmlDocument = new XmlDocument();
                    XmlTextReader xmlReader = new XmlTextReader(new FileStream(text, FileMode.Open));
                    // A null resolver keeps the reader from fetching external DTDs or entities
                    // while loading.
                    xmlReader.XmlResolver = null;
                    xmlDocument.Load(xmlReader);
                    // Only property elements that are children of a ServerSettings element are
                    // read; each key collected by DynamicProperties must be an EnumGamePrefs name.
                    XmlNodeList nodes = ((XmlNode)xmlDocument).SelectNodes("//ServerSettings/property");
                    DynamicProperties dynamicProperties = new DynamicProperties();
                    foreach (XmlNode _node in nodes)
                        dynamicProperties.Add(_node);
                    foreach (string _key in dynamicProperties.Values.Keys)
                    {
                        try
                        {
                            // Enum.Parse is case-sensitive and throws on an unknown name. Any
                            // failure here, or in converting the value, logs the key and quits the
                            // application, which ends Awake.
                            EnumGamePrefs enumGamePrefs = (EnumGamePrefs)Enum.Parse(typeof(EnumGamePrefs), _key);
                            object _value = GamePrefs.Parse(enumGamePrefs, dynamicProperties.Values[_key]);
                            GamePrefs.SetObject(enumGamePrefs, _value);
                        }
                        catch (Exception ex)
                        {
                            Debug.Log("Error parsing property '" + _key + "'. Message: " + ex.Message);
                            Application.Quit();
                            return;
                        }
                    }
                }
                else if (args[i].Equals(GameConstants.cCmdServer))
                {
                    // Logs settings from options that came earlier on the command line; the loop
                    // returns after this branch, so options after the server flag are never read.
                    Debug.Log(string.Format("Starting dedicated server level={0} game name={1}", GamePrefs.GetString(EnumGamePrefs.GameWorld), GamePrefs.GetString(EnumGamePrefs.GameName)));
                    Debug.Log(string.Format("Maximum allowed players: {0}", GamePrefs.GetInt(EnumGamePrefs.ServerMaxPlayerCount)));
                    Debug.Log(string.Format("Game mode: {0}", GamePrefs.GetString(EnumGamePrefs.GameMode)));
                    GamePrefs.Set(EnumGamePrefs.DedicatedServer, true);

                    GamePrefs.SetPersistent(EnumGamePrefs.GameWorld, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.GameName, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.GameDifficulty, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.GameMode, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.ServerMaxPlayerCount, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.ServerIP, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.ServerPort, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.ServerPassword, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.ServerName, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.ControlPanelPort, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.ControlPanelPassword, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.ServerIsPublic, false);
                    GamePrefs.SetPersistent(EnumGamePrefs.DisableNAT, false);

                    // With an empty password, Network.incomingPassword is left as it was.
                    if (GamePrefs.GetString(EnumGamePrefs.ServerPassword).Length > 0)
                        Network.incomingPassword = GamePrefs.GetString(EnumGamePrefs.ServerPassword);

                    // NAT punchthrough is requested only when the machine has no public address,
                    // NAT is not disabled and the server is public. On any error the application
                    // quits.
                    NetworkConnectionError error = Network.InitializeServer(GamePrefs.GetInt(EnumGamePrefs.ServerMaxPlayerCount), GamePrefs.GetInt(EnumGamePrefs.ServerPort), !Network.HavePublicAddress() && !GamePrefs.GetBool(EnumGamePrefs.DisableNAT) && GamePrefs.GetBool(EnumGamePrefs.ServerIsPublic));
                    if (error != NetworkConnectionError.NoError)
                    {
                        Debug.Log("Error starting dedicated server: " + error);
                        Application.Quit();
                        return;
                    }
                    // Returning here skips the DedicatedServer reset and the screen and audio
                    // setup below, so the flag stays true for this process.
                    this.updateGame = false;
                    return;
                }
                else if (args[i].StartsWith("+connect_lobby") && ((args.Length > i + 1)))
                {
                    ManagedSteam.Steam.Instance.Matchmaking.LobbyEnterResult += SingletonMonoBehaviour<SteamInterface>.Instance.Matchmaking_LobbyEnterResult;
                    UnityEngine.Debug.Log("Found lobby " + args[i + 1]);
                    if (args[i + 1].Length > 1)
                    {
                        ConnectLobby = true;
                        // Convert.ToUInt64 throws if the lobby argument is not a number.
                        LobbyID = Convert.ToUInt64(args[i + 1]);
                    }
                }
                else if (args[i].StartsWith("+connect") && ((args.Length > i + 1)))
                {
                    Debug.Log("Found ip " + args[i + 1]);
                    if (args[i + 1].Length > 1)
                    {
                        // Exactly one colon is needed, so "host:26900" gives IP "host" and port
                        // 26900, while a value with no port or several colons is ignored; a port
                        // that is not a number makes Convert.ToInt32 throw.
                        string[] test = args[i + 1].Split(':');
                        if (test.Length == 2)
                        {
                            ConnectIP = true;
                            IP = test[0];
                            Port = Convert.ToInt32(test[1]);
                        }
                    }
                }
            }
        }

        // Every path that reaches this line is a normal client start, so the flag is reset
        // whatever value was stored before.
        GamePrefs.Set(EnumGamePrefs.DedicatedServer, false);


        // Uses Unity's saved resolution keys, falls back to the default, and raises any value
        // below the default up to it. Screen.SetResolution runs only when the result differs from
        // the current resolution, and full screen is used only when the saved flag is nonzero.
        int width = PlayerPrefs.HasKey("Screenmanager Resolution Width") ? PlayerPrefs.GetInt("Screenmanager Resolution Width") : GameConstants.DefaultResolution.x;
        int height = PlayerPrefs.HasKey("Screenmanager Resolution Height") ? PlayerPrefs.GetInt("Screenmanager Resolution Height") : GameConstants.DefaultResolution.y;
        width = Math.Max(width, GameConstants.DefaultResolution.x);
        height = Math.Max(height, GameConstants.DefaultResolution.y);
        if (Screen.currentResolution.width != width || Screen.currentResolution.height != height)
        {
            Screen.SetResolution(width, height, PlayerPrefs.HasKey("Screenmanager Is Fullscreen mode") ? PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode") != 0 : false);
        }

        // Volumes above 1 are capped at 1.
        AudioListener.volume = Math.Min(GamePrefs.GetFloat(EnumGamePrefs.OptionsOverallAudioVolumeLevel), 1f);
    }

    protected void Start()
    {
        if (!this.updateGame)
            return;

        //Initialize all windows
        this.windowManager.Add(EnumNGUIWindow.TitleMenu.ToString(), new NGuiWindowPanel(EnumNGUIWindow.TitleMenu));
        this.windowManager.Add(EnumNGUIWindow.OptionsSelect.ToString(), new NGuiWindowPanel(EnumNGUIWindow.OptionsSelect, true));
        this.windowManager.Add(EnumNGUIWindow.OptionsGraphics.ToString(), new NGuiWindowPanel(EnumNGUIWindow.OptionsGraphics));
        this.windowManager.Add(EnumNGUIWindow.OptionsAudio.ToString(), new NGuiWindowPanel(EnumNGUIWindow.OptionsAudio));
        this.windowManager.Add(EnumNGUIWindow.OptionsPlayer.ToString(), new NGuiWindowPanel(EnumNGUIWindow.OptionsPlayer));
        this.windowManager.Add(EnumNGUIWindow.OptionsControls.ToString(), new NGuiWindowPanel(EnumNGUIWindow.OptionsControls));
        this.windowManager.Add(EnumNGUIWindow.NewGame.ToString(), new NGuiWindowPanel(EnumNGUIWindow.NewGame));
        this.windowManager.Add(EnumNGUIWindow.ContinueGame.ToString(), new NGuiWindowPanel(EnumNGUIWindow.ContinueGame));
        this.windowManager.Add(EnumNGUIWindow.CreateWorld.ToString(), new NGuiWindowPanel(EnumNGUIWindow.CreateWorld));
        this.windowManager.Add(EnumNGUIWindow.ConnectToServer.ToString(), new NGuiWindowPanel(EnumNGUIWindow.ConnectToServer));
        this.windowManager.Add(EnumNGUIWindow.AccountSteam.ToString(), new NGuiWindowPanel(EnumNGUIWindow.AccountSteam));
        this.windowManager.Add(EnumNGUIWindow.Credits.ToString(), new NGuiWindowPanel(EnumNGUIWindow.Credits));
        this.windowManager.Add(DefaultWindow.WindowName, new DefaultWindow());

        // Starts the login and marks the version check as done right away.
        this.pingGameServerList();

        GameObject.Find("lblCopyright").GetComponent<UILabel>().text = "Copyright (c) in 2013 by Harbor Lane Games Ltd.";
        GameObject.Find("lblVersion").GetComponent<UILabel>().text = "Version Alpha 5";

        Screen.lockCursor = false;
    }

    private void pingGameServerList()
    {
        this.BeginStartupLogin();
        GameStats.Set(EnumGameStats.IsVersionCheckDone, true);
    }

    public void BeginStartupLogin()
    {
        // With the dedicated flag set, the title menu opens without a Steam login.
        if (GamePrefs.GetBool(EnumGamePrefs.DedicatedServer))
        {
            this.windowManager.Open(EnumNGUIWindow.TitleMenu.ToString(), true);
        }
        else
        {
            //First log in the Steam account and fetch the SteamID
            SingletonMonoBehaviour<Authenticator>.Instance.LoginUserOnStartup(
                    delegate(string _playername, bool _bLoginSuccessfull, string _msg)
                    {
                        // The login message is stored before any window opens, so it is already
                        // set when the account window is shown after a failed login.
                        NGuiWdwAccountSteam.sLoginResult = _msg;
                        if (!_bLoginSuccessfull)
                        {
                            this.windowManager.Open(EnumNGUIWindow.AccountSteam.ToString(), true);
                        }
                        else if (ConnectLobby)
                        {
                            ManagedSteam.Steam.Instance.Matchmaking.JoinLobby(new SteamID(LobbyID));
                        }
                        else if (ConnectIP)
                        {
                            SingletonMonoBehaviour<ConnectionManager>.Instance.Connect(IP, Port, null);
                        }
                        else
                        {
                            this.windowManager.Open(EnumNGUIWindow.TitleMenu.ToString(), true);
                        }
                    }
                );
        }
    }

    protected void Update()
    {
        if (!this.updateGame)
            return;
        // Opens the progress dialog once when a level load begins and leaves it open while the
        // load runs.
        if (ConnectionManager.LevelLoadOperation != null && !this.windowManager.IsWindowOpen(ProgressDialog.DefaultWindowId))
        {
            this.windowManager.Open(ProgressDialog.DefaultWindowId, true);
        }
        if (ConnectionManager.LevelLoadOperation != null)
        {
            // string.Format with no arguments returns the text unchanged.
            this.wdwLoading.SetText(string.Format("Loading please wait...", new object[0]));
            // Progress is scaled by 1.18 and capped at 1, so the bar is full once Unity reports
            // about 0.85; for example, 0.5 shows as 0.59.
            this.wdwLoading.SetProgress(Mathf.Min(1f, ConnectionManager.LevelLoadOperation.progress * 1.18f));
        }
    }

    protected void OnApplicationQuit()
    {
        // Prefs are saved first, then the player-data coroutine starts for the current player
        // name.
        GamePrefs.Instance.Save();
        StartCoroutine(PlayerDataSaver.SavePlayerData(GamePrefs.GetString(EnumGamePrefs.PlayerName)));
    }

    /// <summary>
    /// An OK press in a message box returns to the title menu.
    /// </summary>
    public void GUIWindowMessageBox_OnOkPressed()
    {
        this.windowManager.Open(EnumNGUIWindow.TitleMenu.ToString(), true);
    }
}
