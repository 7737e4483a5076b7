/*
 * Checks rounds as GameManager plays them, one frame per second. WithMode sets the game mode and
 * afterwards restores it along with the match length, game state and round time. The deathmatch
 * test plays a listen game and reads the scoreboard window. The survival test ends a round on a
 * server through the telnet console and watches the stats a joined client receives. TwoRounds
 * replaces the available modes to record the order of StartRound and EndRound calls. The last test
 * round-trips a GameStatsPacket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// Rounds as GameManager plays them on the server with the game mode's steps, the scoreboard that
// opens when a round is over, and the telnet console's gameover; then the rules they rest on.
[Collection("Start")]
public class RoundTests
{
    static int State()
    {
        return GameStats.GetInt(EnumGameStats.GameState);
    }

    static int TimeLeft()
    {
        return GameStats.GetInt(EnumGameStats.TimeLimitThisRound);
    }

    static string ScoreLabel(string _name)
    {
        return NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.ScoreBoard).Find(_name).GetComponent<UILabel>().text;
    }

    // The game mode setting (and the match length) for the test, restored afterwards.
    static void WithMode(string _mode, Action _test)
    {
        // The old values are kept boxed in one array; the game state is cast back to int when
        // restored.
        object[] old = { GamePrefs.GetString(EnumGamePrefs.GameMode), GamePrefs.GetInt(EnumGamePrefs.MatchLength), GameStats.GetInt(EnumGameStats.GameState) };
        GamePrefs.Set(EnumGamePrefs.GameMode, _mode);
        try
        {
            _test();
        }
        finally
        {
            GamePrefs.Set(EnumGamePrefs.GameMode, old[0]);
            GamePrefs.Set(EnumGamePrefs.MatchLength, old[1]);
            GameStats.Set(EnumGameStats.GameState, (int)old[2]);
            // The round time is reset to 0 in any case, since the test's rounds change it.
            GameStats.Set(EnumGameStats.TimeLimitThisRound, 0);
        }
    }

    // ---- Jobs ----

    [Fact]
    public void DeathmatchRoundEndsAfterItsMatchLengthTheScoreboardCountsDownAndTheNextRoundStarts()
    {
        WithMode("GameModeDeathmatch", () =>
        {
            // A match length of 1 gives the 60-second round whose time left is checked.
            GamePrefs.Set(EnumGamePrefs.MatchLength, 1);
            InGameTests.InGame(gm =>
            {
                CustomInputs inputs = new GameObject("CustomInputs").AddComponent<CustomInputs>();
                // Waits up to 400 frames of 0.05 seconds, 20 seconds in all, for the spawn window.
                // That is why the time left checked below can be as low as 60 − 20 = 40.
                for (int i = 0; i < 400 && !gm.windowManager.IsWindowOpen(SpawnWindow.ID); i++)
                    Player.Frame(0.05f);
                Input.SetKey(inputs.inputKey[8], true);
                Player.Frame(0.05f);
                Input.SetKey(inputs.inputKey[8], false);
                EntityPlayerLocal me = gm.sessionState.localPlayer;
                // Not killed by the creatures that spawn in the minute.
                me.godMode = true;
                me.EntityName = "Me";
                me.Score = 3;
                EntityPlayer other = new GameObject("Other").AddComponent<EntityPlayer>();
                // A second player in the world gives the scoreboard two rows to order.
                gm.World.SpawnEntityInWorld(other, false);
                other.EntityName = "Bob";
                other.Score = 7;
                other.KilledPlayers = 2;
                other.Died = 1;
                // The forward key, held for two frames: what the controller makes of it.
                Func<float> forward = () =>
                {
                    Input.SetKey(inputs.inputKey[0], true);
                    Player.Frame(0.05f);
                    Player.Frame(0.05f);
                    Input.SetKey(inputs.inputKey[0], false);
                    float f = me.movementInput.moveForward;
                    Player.Frame(0.05f);
                    return f;
                };
                // Forward input gives full movement while the round runs, and none once the
                // scoreboard is open between rounds.
                Assert.Equal(1f, forward());
                Assert.Equal(1, State());
                int left = TimeLeft();
                Assert.InRange(left, 40, 60);
                int seconds = 0;
                // Counts one-second frames until the state leaves 1, capped at 61. The count
                // equals the time left read before, so the timer falls by one each second.
                while (State() == 1 && seconds < 61)
                {
                    Player.Frame(1f);
                    seconds++;
                }
                Assert.Equal(left, seconds);
                Player.Frame(0.05f);
                Assert.True(gm.windowManager.IsWindowOpen(EnumNGUIWindow.ScoreBoard.ToString()));
                // The label shows the pause before the next round, 10 seconds.
                Assert.Equal("Next Round in 10s", ScoreLabel("lblTimeout"));
                Assert.Equal(0f, forward());
                // After the ten seconds of the pause the state is still 2 and the label announces
                // the next round.
                for (int i = 0; i < 10; i++)
                    Player.Frame(1f);
                Player.Frame(0.05f);
                Assert.Equal(2, State());
                Assert.Equal("Starting next round...", ScoreLabel("lblTimeout"));
                Transform rows = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.ScoreBoard).Find("ScoreList");
                Func<int, string, string> cell = (i, c) => rows.GetChild(i).Find(c).GetComponent<UILabel>().text;
                // Rows are ordered by score, so the other player with 7 comes before the local
                // player with 3.
                Assert.Equal(new[] { "Bob", "7", "2", "1", "Me", "3" }, new[] { cell(0, "Name"), cell(0, "Score"), cell(0, "PlayersKilled"), cell(0, "Deaths"), cell(1, "Name"), cell(1, "Score") });
                // One more second starts the next round with the full 60 seconds and closes the
                // scoreboard.
                Player.Frame(1f);
                Assert.Equal(1, State());
                Assert.Equal(60, TimeLeft());
                Assert.False(gm.windowManager.IsWindowOpen(EnumNGUIWindow.ScoreBoard.ToString()));
                Assert.Equal(1f, forward());
            });
        });
    }

    [Fact]
    public void GameoverOnTheTelnetConsoleEndsTheSurvivalRoundOnTheServerAndTheJoinedClient()
    {
        WithMode("GameModeSurvival", () =>
        {
            NetworkTests.StartServer(out int port, out int telnetPort);
            try
            {
                List<NetPackage> got = new List<NetPackage>();
                NetConnection c = NetworkTests.Join(port, 7, "John Doe");
                Assert.NotNull(NetworkTests.Receive<PlayerIdPacket>(c, got));
                // A Survival round has no time limit: it runs until the console ends it.
                GameStatsPacket stats = NetworkTests.Receive<GameStatsPacket>(c, got);
                // The state is 1 (playing) with a time limit of 0.
                Assert.Equal(new[] { 1, 0 }, new[] { stats.gameState, stats.timeLimitThisRound });

                TcpClient telnet = new TcpClient("127.0.0.1", telnetPort);
                NetworkStream r = telnet.GetStream();
                StreamWriter w = new StreamWriter(telnet.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                // Reads the console's greeting before sending the go command, then waits for the
                // GameOver reply.
                NetworkTests.ReadUntil(r, "Press 'help'");
                w.WriteLine("go");
                Assert.Contains("Setting game state to GameOver", NetworkTests.ReadUntil(r, "GameOver"));
                // The round's end reaches the client at once, with the whole pause before the next.
                while (stats != null && stats.gameState != 2)
                    stats = NetworkTests.Receive<GameStatsPacket>(c, got);
                Assert.Equal(GameConstants.cNextRoundDelay, stats.timeLimitThisRound);
                c.Stop();
            }
            finally
            {
                NetworkTests.StopServer();
            }
        });
    }

    // ---- Rules ----

    // Two rounds of a few seconds each, as a mode's steps are called.
    class TwoRounds : GameMode
    {
        /// <summary>
        /// Names of the steps in the order GameManager calls them, checked after the frames run.
        /// </summary>
        public List<string> calls = new List<string>();
        /// <summary>
        /// No prefs: an array of 0 rows by 3 columns.
        /// </summary>
        public override object[,] GetSupportedGamePrefsInfo() { return new object[0, 3]; }
        public override void ResetGamePrefs() { }
        public override string GetDescription() { return "TwoRounds"; }
        public override int GetID() { return 9; }
        public override void Init() { }
        public override string GetName() { return "TwoRounds"; }
        public override int GetRoundCount() { return 2; }
        /// <summary>
        /// Round 0 lasts 2 seconds and round 1 lasts 3.
        /// </summary>
        public override void StartRound(int _idx) { calls.Add("start" + _idx); GameMode.BeginRound(_idx == 0 ? 2 : 3); }
        /// <summary>
        /// Ending a round sets state 2, the pause before the next round.
        /// </summary>
        public override void EndRound(int _idx) { calls.Add("end" + _idx); GameStats.Set(EnumGameStats.GameState, 2); }
    }

    [Fact]
    public void RoundsCountDownEachSecondPauseAndAfterTheLastStartTheFirstAgain()
    {
        // Kept so the finally block can put back the real modes.
        GameMode[] modes = GameMode.AvailGameModes;
        TwoRounds mode = new TwoRounds();
        // With this as the only available mode, the name WithMode sets matches GetName and selects
        // it.
        GameMode.AvailGameModes = new GameMode[] { mode };
        try
        {
            WithMode("TwoRounds", () => InGameTests.InGame(gm =>
            {
                List<string> seen = new List<string>();
                // 2 + 11 + 3 + 11 + 1 = 28 one-second frames: round 0 showing 2 and 1, the pause
                // counting 10 down to 0, round 1 showing 3 to 1, another pause, then round 0 again
                // at 2. A round's 0 is never seen, since the state switches on the same frame.
                for (int i = 0; i < 2 + 11 + 3 + 11 + 1; i++)
                {
                    seen.Add(State() + ":" + TimeLeft());
                    Player.Frame(1f);
                }
                // After the last round ends, the first one starts again.
                Assert.Equal(new[] { "start0", "end0", "start1", "end1", "start0" }, mode.calls);
                Assert.Equal("1:2 1:1 2:10 2:9 2:8 2:7 2:6 2:5 2:4 2:3 2:2 2:1 2:0 1:3 1:2 1:1 2:10 2:9 2:8 2:7 2:6 2:5 2:4 2:3 2:2 2:1 2:0 1:2", string.Join(" ", seen));
            }));
        }
        finally
        {
            GameMode.AvailGameModes = modes;
        }
    }

    [Fact]
    public void GameStatsPacketCarriesTheStateTimeAndCheatModeAndSetsThemWhereItArrives()
    {
        int state = State();
        bool cheat = GameStats.GetBool(EnumGameStats.IsCheatMode);
        try
        {
            MemoryStream ms = new MemoryStream();
            // The packet carries state 2, time 7 and the opposite of the current cheat mode, so
            // every field shows a change after processing.
            new GameStatsPacket(2, 7, !cheat).Write(new BinaryWriter(ms));
            ms.Position = 0;
            BinaryReader reader = new BinaryReader(ms);
            NetPackage p = NetPackage.CreatePacket(NetPackage.ReadPacketId(reader));
            p.Read(reader);
            // Read consumes exactly the bytes Write produced, ending at the stream's end.
            Assert.Equal(ms.Length, ms.Position);
            // The state is set to 1 so that reading 2 afterwards can only come from Process.
            GameStats.Set(EnumGameStats.GameState, 1);
            p.Process(null, null);
            Assert.Equal(new[] { 2, 7 }, new[] { State(), TimeLeft() });
            Assert.Equal(!cheat, GameStats.GetBool(EnumGameStats.IsCheatMode));
        }
        finally
        {
            // The shared stats are put back for the tests that follow.
            GameStats.Set(EnumGameStats.IsCheatMode, cheat);
            GameStats.Set(EnumGameStats.GameState, state);
            GameStats.Set(EnumGameStats.TimeLimitThisRound, 0);
        }
    }
}
