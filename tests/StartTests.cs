/*
 * Drives the game's start in two ways. In process, StartClient resets the shared scene and steps
 * frames until the title menu appears, and the client test checks the captured console output and
 * the menu labels. Out of process, HostCopy builds a throwaway directory holding the host and its
 * data, RunHost runs it through dotnet and returns its output, and the command-line test reads
 * back the prefs file the host saved there. The remaining tests call GamePrefs directly, and
 * because GamePrefs is static, what they leave behind is seen by every later test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The tests share the engine's one scene (Player.Reset clears it) and the prefs: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The start as the host joins it: in this process for the scenes, as a child process where the
// command line counts (MainMenuMono reads the process's own arguments, once).
[Collection("Start")]
public class StartTests
{
    /// <summary>
    /// Makes a new temp directory, unique per call through a GUID, so each child host saves its
    /// prefs apart from other runs. It holds the host's assemblies, every .xml file and the Data
    /// tree, plus bad.xml, whose unknown property gives the config tests a file that fails to
    /// parse.
    /// </summary>
    internal static string HostCopy()
    {
        string src = AppContext.BaseDirectory;
        string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        foreach (string f in Directory.GetFiles(src))
        {
            string n = Path.GetFileName(f);
            if (n.StartsWith("Host.") || n.StartsWith("Game.") || n.StartsWith("Stubs.") || n.StartsWith("ICSharpCode.") || n.StartsWith("System.") || n.EndsWith(".xml"))
                File.Copy(f, Path.Combine(dir, n));
        }
        if (Directory.Exists(Path.Combine(src, "Data")))
            foreach (string f in Directory.GetFiles(Path.Combine(src, "Data"), "*", SearchOption.AllDirectories))
            {
                // Keeps the path relative to the output directory, so a file under Data lands at
                // the same place under the copy.
                string to = Path.Combine(dir, Path.GetRelativePath(src, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
        File.WriteAllText(Path.Combine(dir, "bad.xml"), "<ServerSettings><property name=\"NoSuchPref\" value=\"1\"/></ServerSettings>");
        return dir;
    }

    // Runs the host until it quits, or until a line holds _until (then ends it); gives its output.
    static string RunHost(string _dir, string _until, params string[] _args)
    {
        // Runs the host through dotnet with the copy as its working directory, so files it reads
        // or saves by relative path stay inside the copy.
        ProcessStartInfo psi = new ProcessStartInfo("dotnet") { WorkingDirectory = _dir, RedirectStandardOutput = true, UseShellExecute = false };
        psi.ArgumentList.Add(Path.Combine(_dir, "Host.dll"));
        foreach (string a in _args)
            psi.ArgumentList.Add(a);
        StringBuilder output = new StringBuilder();
        using (Process p = Process.Start(psi))
        {
            Stopwatch sw = Stopwatch.StartNew();
            string line;
            while ((line = p.StandardOutput.ReadLine()) != null)
            {
                output.AppendLine(line);
                // The 60-second limit is checked only when a line arrives. With _until null, the
                // loop ends when the host exits and closes its output.
                if ((_until != null && line.Contains(_until)) || sw.Elapsed.TotalSeconds > 60)
                {
                    // Kill(true) ends the whole process tree, and WaitForExit then lets the
                    // process finish before the output is returned.
                    p.Kill(true);
                    break;
                }
            }
            p.WaitForExit();
        }
        return output.ToString();
    }

    // The client's start as Program.Main runs it, frame by frame until the title menu's panel is up.
    internal static void StartClient()
    {
        Player.Reset();
        Scenes.RegisterAll();
        Player.LoadScene(Scenes.SplashScene);
        Scenes.SignInSteamAccount();
        // Steps at most 40 frames of 0.25 s, which is ten seconds of game time. If the menu never
        // appears, the loop simply ends and the caller's checks find it missing.
        for (int i = 0; i < 40 && !GameObject.Find("wdwTitleMenu"); i++)
            Player.Frame(0.25f);
    }

    [Fact]
    public void ClientStartShowsTitleMenuAfterSplashAndSignIn()
    {
        TextWriter old = Console.Out;
        StringWriter log = new StringWriter();
        // Console output is captured to check the version lines logged during start. The finally
        // block puts the old writer back even when an assertion fails.
        Console.SetOut(log);
        try
        {
            StartClient();

            Assert.Equal(Scenes.MenuScene, Application.loadedLevelName);
            Assert.Contains("Version: Alpha 5, OS: Windows", log.ToString());
            Assert.Contains("Last played version: ", log.ToString());
            GUIWindowManager wm = (GUIWindowManager)UnityEngine.Object.FindObjectOfType(typeof(GUIWindowManager));
            Assert.True(wm.IsWindowOpen(EnumNGUIWindow.TitleMenu.ToString()));
            Assert.Equal("Logged in as " + GamePrefs.GetString(EnumGamePrefs.PlayerName), NGuiWdwAccountSteam.sLoginResult);
            Assert.Equal("Version Alpha 5", GameObject.Find("lblVersion").GetComponent<UILabel>().text);
            Assert.StartsWith("Copyright", GameObject.Find("lblCopyright").GetComponent<UILabel>().text);
        }
        finally
        {
            Console.SetOut(old);
            Player.Reset();
        }
    }

    [Fact]
    public void CommandLineSetsPrefsAndBadConfigQuitsSavingThem()
    {
        string dir = HostCopy();
        File.WriteAllText(Path.Combine(dir, "good.xml"), "<ServerSettings><property name=\"ServerName\" value=\"From file\"/><property name=\"ServerIsPublic\" value=\"true\"/></ServerSettings>");
        // In the first run, difficulty 4 is set and the config file fails, so the host quits after
        // saving its prefs. The 4 asserted below comes from this run, and the -difficulty=12 of
        // the second run is expected not to replace it.
        RunHost(dir, null, "-batchmode", "-difficulty=4", "-configfile=bad");
        // In the second run, the non-numeric port is expected as 0, the padded name is stored
        // trimmed, and good.xml sets the server name and public flag before bad.xml fails.
        string output = RunHost(dir, null, "-batchmode", "-port=x", "-ip=127.0.0.1", "-maxplayers=5", "-gamemode=2", "-difficulty=12",
            "-name= Game 1 ", "-world=W1", "-configfile=good.xml", "-configfile=bad.xml");

        Assert.Contains("Last played version: Alpha 5", output);
        Assert.Contains("Error parsing property 'NoSuchPref'", output);
        // Loads the prefs file the host saved in its copy into this process's GamePrefs, so the
        // checks below see what the host wrote.
        GamePrefs.Instance.Load(Path.Combine(dir, GamePrefs.PrefsFileName));
        Assert.Equal(0, GamePrefs.GetInt(EnumGamePrefs.ServerPort));
        Assert.Equal("127.0.0.1", GamePrefs.GetString(EnumGamePrefs.ServerIP));
        Assert.Equal(5, GamePrefs.GetInt(EnumGamePrefs.ServerMaxPlayerCount));
        Assert.Equal("GameModeZombieHorde", GamePrefs.GetString(EnumGamePrefs.GameMode));
        Assert.Equal(4, GamePrefs.GetInt(EnumGamePrefs.GameDifficulty));
        Assert.Equal("Game 1", GamePrefs.GetString(EnumGamePrefs.GameName));
        Assert.Equal("W1", GamePrefs.GetString(EnumGamePrefs.GameWorld));
        Assert.Equal("From file", GamePrefs.GetString(EnumGamePrefs.ServerName));
        Assert.True(GamePrefs.GetBool(EnumGamePrefs.ServerIsPublic));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void DedicatedSwitchStartsServerFromSettingsFile()
    {
        string dir = HostCopy();
        // Ends the host as soon as a line holds "Server initialized", so only the output up to
        // that line is checked.
        string output = RunHost(dir, "Server initialized", "-batchmode", "-configfile=serverconfig.xml", "-dedicated");

        Assert.Contains("Starting dedicated server level=Default game name=MyGame", output);
        Assert.Contains("Maximum allowed players: 8", output);
        Assert.Contains("Game mode: GameModeSurvival", output);
        Assert.Contains("Server initialized, loading " + GameConstants.cGameSceneName, output);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void SaveKeepsOnlyPersistentPrefs()
    {
        GamePrefs.Set(EnumGamePrefs.ServerName, "kept");
        GamePrefs.Set(EnumGamePrefs.ServerPassword, "dropped");
        // Prefs that are not persistent are left out of Save. After Load, the name is back to
        // "kept", while the password keeps the value set after saving.
        GamePrefs.SetPersistent(EnumGamePrefs.ServerPassword, false);
        GamePrefs.Instance.Save();
        GamePrefs.Set(EnumGamePrefs.ServerName, "changed");
        GamePrefs.Set(EnumGamePrefs.ServerPassword, "changed");
        GamePrefs.Instance.Load();
        // Persistence and an empty password are put back because the other tests share these
        // prefs.
        GamePrefs.SetPersistent(EnumGamePrefs.ServerPassword, true);
        string password = GamePrefs.GetString(EnumGamePrefs.ServerPassword);
        GamePrefs.Set(EnumGamePrefs.ServerPassword, string.Empty);

        Assert.Equal("kept", GamePrefs.GetString(EnumGamePrefs.ServerName));
        Assert.Equal("changed", password);
    }

    class Listener : IGamePrefsChangedListener
    {
        /// <summary>
        /// The field starts on GameName, so the assertion can pass only if a change reached the
        /// listener.
        /// </summary>
        public EnumGamePrefs last = EnumGamePrefs.GameName;
        public void OnGamePrefChanged(EnumGamePrefs _e) { last = _e; }
    }

    [Fact]
    public void SetConvertsToThePrefsTypeAndTellsListeners()
    {
        Listener l = new Listener();
        GamePrefs.AddChangeListener(l);
        GamePrefs.Set(EnumGamePrefs.ConnectToServerPort, "26901");
        // The listener is removed before the other Sets, so last records only the change made
        // while it was registered.
        GamePrefs.RemoveChangeListener(l);
        GamePrefs.Set(EnumGamePrefs.OptionsMusicVolumeLevel, "0.25");
        GamePrefs.Set(EnumGamePrefs.OptionsInvertMouse, "True");
        GamePrefs.Set(EnumGamePrefs.CreateLevelName, (string)null);

        Assert.Equal(EnumGamePrefs.ConnectToServerPort, l.last);
        Assert.Equal(26901, GamePrefs.GetInt(EnumGamePrefs.ConnectToServerPort));
        Assert.Equal(0.25f, GamePrefs.GetFloat(EnumGamePrefs.OptionsMusicVolumeLevel));
        Assert.True(GamePrefs.GetBool(EnumGamePrefs.OptionsInvertMouse));
        Assert.Equal(string.Empty, GamePrefs.GetString(EnumGamePrefs.CreateLevelName));
        Assert.Throws<FormatException>(() => GamePrefs.Parse(EnumGamePrefs.ServerPort, "port"));
    }
}
