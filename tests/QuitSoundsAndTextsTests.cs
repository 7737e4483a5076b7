/*
 * Plays games inside the test process by stepping Player.Frame and feeding keys with Press. The
 * Ctrl-C test instead runs a copy of the host as a separate dotnet process and interrupts it with
 * SIGINT through libc's kill. InGameTests.InGame and Spawned set up a game for each test, and
 * ActivationText and IsOpen read NGUI windows. Tests that change prefs or files restore them in
 * finally blocks. The xUnit collection keeps these tests from running in parallel with others of
 * the same collection, since they share static game state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

// Quitting (from a game, by Ctrl-C), the title menu's music and credits, and in a game the
// activation texts, the drop sound and the creative search, as the host joins them.
[Collection("Start")]
public class QuitSoundsAndTextsTests
{
    /// <summary>
    /// Calls the C library's kill, which is available where libc is; it is used only to send the
    /// interrupt signal to the host process.
    /// </summary>
    [DllImport("libc", SetLastError = true)]
    static extern int kill(int _pid, int _signal);

    /// <summary>
    /// The POSIX interrupt signal, the one Ctrl-C sends.
    /// </summary>
    const int SIGINT = 2;

    /// <summary>
    /// Each frame advances time by 0.05 seconds, so for example Frames(10) covers half a second.
    /// </summary>
    static void Frames(int _n)
    {
        for (int i = 0; i < _n; i++)
            Player.Frame(0.05f);
    }

    static bool IsOpen(EnumNGUIWindow _w)
    {
        // A window counts as open only if the window manager reports it open and its NGUI game
        // object is active.
        GUIWindowManager wm = (GUIWindowManager)UnityEngine.Object.FindObjectOfType(typeof(GUIWindowManager));
        return wm.IsWindowOpen(_w.ToString()) && NGUIWindowManager.Instance.GetWindow(_w).gameObject.activeSelf;
    }

    // Starts the host in _dir and, once a line holds _until, sends it Ctrl-C; gives its output once it has quit.
    static string CtrlC(string _dir, string _until, params string[] _args)
    {
        // Output can only be redirected with UseShellExecute off. The host runs from the copied
        // directory so its files land there.
        ProcessStartInfo psi = new ProcessStartInfo("dotnet") { WorkingDirectory = _dir, RedirectStandardOutput = true, UseShellExecute = false };
        psi.ArgumentList.Add(Path.Combine(_dir, "Host.dll"));
        foreach (string a in _args)
            psi.ArgumentList.Add(a);
        List<string> lines = new List<string>();
        using (Process p = Process.Start(psi))
        {
            // This handler runs on a thread-pool thread, which is why lines is only touched under
            // a lock.
            p.OutputDataReceived += (s, e) =>
            {
                // A null line marks the end of the output stream.
                if (e.Data == null)
                    return;
                lock (lines)
                    lines.Add(e.Data);
                if (e.Data.Contains(_until))
                    kill(p.Id, SIGINT);
            };
            p.BeginOutputReadLine();
            // Gives the host 60 seconds to quit. If it hasn't, its whole process tree is killed so
            // nothing is left running, and the assertion after that reports the hang.
            bool quit = p.WaitForExit(60000);
            if (!quit)
                p.Kill(true);
            // WaitForExit with no timeout also waits until the redirected output has been fully
            // read, so lines is complete afterwards.
            p.WaitForExit();
            Assert.True(quit, "no quit after Ctrl-C");
            // An exit code of 0 shows the interrupt led to an orderly quit.
            Assert.Equal(0, p.ExitCode);
        }
        lock (lines)
            return string.Join("\n", lines);
    }

    [Fact]
    public void QuittingFromAGameKeepsTheSettingsAndThePlayersRecord()
    {
        // The player's record file is deleted first, so the check at the end passes only if
        // quitting writes it anew.
        string record = GameUtils.GetDataPath(GameConstants.PlayerSaveFolderName) + "/" + GamePrefs.GetString(EnumGamePrefs.PlayerName) + ".txt";
        if (File.Exists(record))
            File.Delete(record);
        try
        {
            InGameTests.InGame(gm =>
            {
                string game = GamePrefs.GetString(EnumGamePrefs.GameName);
                GamePrefs.Set(EnumGamePrefs.FavoriteServersList, "favourite");
                GamePrefs.Set(EnumGamePrefs.ServerPasswordCache, "1:secret");
                // One frame after Application.Quit, the application must report that it is
                // quitting.
                Application.Quit();
                Player.Frame(0.05f);
                Assert.True(Application.isQuitting);

                // The in-memory prefs are overwritten and then loaded back, so the checks see what
                // quitting saved and not what is still in memory.
                GamePrefs.Set(EnumGamePrefs.GameName, "other");
                GamePrefs.Set(EnumGamePrefs.FavoriteServersList, string.Empty);
                GamePrefs.Instance.Load();
                Assert.Equal(game, GamePrefs.GetString(EnumGamePrefs.GameName));
                Assert.Equal("favourite", GamePrefs.GetString(EnumGamePrefs.FavoriteServersList));
                Assert.Equal("1:secret", GamePrefs.GetString(EnumGamePrefs.ServerPasswordCache));
                Assert.Contains(GameConstants.VersionString, File.ReadAllText(record));
            });
        }
        finally
        {
            // The test's values are cleared and saved so they don't stay in the shared prefs file.
            GamePrefs.Set(EnumGamePrefs.FavoriteServersList, string.Empty);
            GamePrefs.Set(EnumGamePrefs.ServerPasswordCache, string.Empty);
            GamePrefs.Instance.Save();
        }
    }

    [Fact]
    public void CtrlCQuitsAClientAndADedicatedServerThroughApplicationQuit()
    {
        // A separate copy of the host keeps the prefs, saves and config written below away from
        // the test process's own files.
        string dir = StartTests.HostCopy();
        try
        {
            // The client run quits after the line that holds its last played version, and must
            // have written its prefs file and at least one player save.
            CtrlC(dir, "Last played version", "-batchmode");
            Assert.True(File.Exists(Path.Combine(dir, GamePrefs.PrefsFileName)));
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(dir, GameConstants.PlayerSaveFolderName)));

            // The config names the game CtrlC, which sets the save folder the world is checked in
            // below.
            File.WriteAllText(Path.Combine(dir, "ctrlc.xml"), "<ServerSettings><property name=\"GameName\" value=\"CtrlC\"/><property name=\"ServerPort\" value=\"0\"/>"
                + "<property name=\"ControlPanelPort\" value=\"0\"/><property name=\"OptionsChunksViewDim\" value=\"2\"/></ServerSettings>");
            string output = CtrlC(dir, "World 'Default' started", "-batchmode", "-configfile=ctrlc.xml", "-dedicated");
            Assert.Contains("World saved to", output);
            Assert.True(File.Exists(Path.Combine(dir, "Data/Worlds/Default/Saves/CtrlC/main.ttw")));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void TheMenuMusicPlaysItsClipAndCreditsGoBackToTheTitleMenu()
    {
        // GameState 0 before the client starts, so it starts at the title menu.
        GameStats.Set(EnumGameStats.GameState, 0);
        StartTests.StartClient();
        try
        {
            AudioSource music = BackgroundMusicMono.Instance.audio;
            Assert.Equal("backgroundmusic", music.clip.name);
            Assert.True(music.isPlaying);

            Transform credits = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.Credits);
            // UICamera.Click returns whether the click reached the credits button; one frame later
            // the credits window is open.
            Assert.True(UICamera.Click(NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.TitleMenu).Find("btnCredits").gameObject));
            Player.Frame(0.05f);
            Assert.True(IsOpen(EnumNGUIWindow.Credits));
            Assert.NotEmpty(credits.Find("lblCredits").GetComponent<UILabel>().text);
            Assert.True(UICamera.Click(credits.Find("btnBack").gameObject));
            // Returning to the title menu can take several frames: up to 40 frames of 0.25 seconds
            // each, 10 seconds in all.
            for (int i = 0; i < 40 && !IsOpen(EnumNGUIWindow.TitleMenu); i++)
                Player.Frame(0.25f);
            Assert.True(IsOpen(EnumNGUIWindow.TitleMenu));
            Assert.False(IsOpen(EnumNGUIWindow.Credits));
        }
        finally
        {
            Player.Reset();
        }
    }

    static string ActivationText()
    {
        return NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.ActivateInGame).GetComponent<UILabel>().text;
    }

    /// <summary>
    /// The key is down for one frame and up for one frame, so each call is a separate press and
    /// release covering two frames.
    /// </summary>
    static void Press(KeyCode _key)
    {
        Input.SetKey(_key, true);
        Frames(1);
        Input.SetKey(_key, false);
        Frames(1);
    }

    // A game on a listen server whose local player has spawned by the activate key.
    static void Spawned(Action<GameManager, CustomInputs> _test)
    {
        InGameTests.InGame(gm =>
        {
            CustomInputs inputs = new GameObject("CustomInputs").AddComponent<CustomInputs>();
            // Waits up to 100 frames of 0.05 seconds, 5 seconds in all, for the spawn window
            // before pressing the key.
            for (int i = 0; i < 100 && !gm.windowManager.IsWindowOpen(SpawnWindow.ID); i++)
                Player.Frame(0.05f);
            Press(inputs.inputKey[8]);
            Assert.True(gm.sessionState.localPlayer.Spawned);
            _test(gm, inputs);
        });
    }

    [Fact]
    public void ActivationTextsOfAChestAndATorchReadAsSentencesWithTheActivateKey()
    {
        Spawned((gm, inputs) =>
        {
            Ray look = gm.sessionState.localPlayer.GetLookRay();
            // The block position 2 units ahead along the player's look ray, where the activation
            // text is read from.
            Vector3i at = World.worldToBlockPos(look.origin + look.direction.normalized * 2f);
            gm.World.SetBlockRPC(at, Block.FindBlock("chest"));
            Frames(2);
            Assert.Equal("Press <E> to search the Chest", ActivationText());
            // The chest is removed before the torch goes into the same spot.
            gm.World.SetBlockRPC(at, BlockValue.Air);
            Frames(2);
            gm.World.SetBlockRPC(at + new Vector3i(0, 0, 1), Block.FindBlock("stone"));
            gm.World.SetBlockRPC(at, Block.FindBlock("torch"));
            Frames(2);
            Assert.Equal("Press <E> to pick up", ActivationText());
        });
    }

    [Fact]
    public void DroppingItemsPlaysTheNumberedVariantsOfItsSound()
    {
        Spawned((gm, inputs) =>
        {
            EntityPlayerLocal player = gm.sessionState.localPlayer;
            // Puts 30 planks in the held slot.
            player.inventory.SetItem(player.inventory.holdingItemIdx, new ItemStack(ItemClass.GetItem("planks"), 30));
            Frames(1);
            HashSet<string> played = new HashSet<string>();
            // 24 presses drop one plank each, leaving 30 − 24 = 6. Ten frames (half a second)
            // between presses let each drop finish. The set of sound names must end up holding
            // both numbered variants and nothing else.
            for (int i = 0; i < 24; i++)
            {
                Press(inputs.inputKey[9]);
                played.Add(player.GetComponent<AudioSource>().lastOneShot.name);
                Frames(10);
            }
            Assert.Equal(6, player.inventory.holdingCount);
            Assert.Equal(new HashSet<string> { "itemdropped1", "itemdropped2" }, played);
        });
    }

    [Fact]
    public void ASearchResultTakenWithAddBlocksLeavesTheChosenGroupAndItsFile()
    {
        InGameTests.InGame(gm =>
        {
            // The group file is read first and written back in the finally block, whatever the
            // test does to it.
            string file = GameUtils.GetGamePath("Data/Config/Groups") + "/groupBuilding.xml";
            string saved = File.ReadAllText(file);
            try
            {
                gm.windowManager.SwitchVisible(CreativeMenuWindow.CreativeMenuWindowName);
                Transform wdw = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.CreativeMenu);
                NGuiListItemGroup groups = wdw.Find("ListGroups").GetComponent<NGuiListItemGroup>();
                // Clicks the row labelled Building in the group list to choose that group.
                foreach (Transform row in groups.transform.Find("GridPanel/UIGrid"))
                    if (row.GetComponent<NGuiListEventReceiver>().text == "Building")
                        Assert.True(UICamera.Click(row.gameObject));
                // Copy of groups[0]'s items before the search, compared after the menu is closed.
                List<ItemValue> before = new List<ItemValue>(groups.groups[0].items);
                wdw.Find("cbxAddBlocks").GetComponent<UICheckbox>().isChecked = true;
                // With AddBlocks checked, the search for plank fills the grid, and the first
                // result slot is then clicked.
                wdw.Find("edtSearch").GetComponent<UIInput>().Insert("plank");
                Transform slot = wdw.Find("InvGridItems/GridPanel/UIGrid").GetChild(0);
                Assert.True(UICamera.Click(NGuiDragAndDropContainer.GetDragAndDropItem(slot).gameObject, -1));
                gm.windowManager.SwitchVisible(CreativeMenuWindow.CreativeMenuWindowName);
                // Neither the group's items nor its file change from taking a search result.
                Assert.Equal(before, groups.groups[0].items);
                Assert.Equal(saved, File.ReadAllText(file));
            }
            finally
            {
                File.WriteAllText(file, saved);
            }
        });
    }
}
