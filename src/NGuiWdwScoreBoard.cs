/*
 * Scoreboard window. Awake caches the managers, the labels and the score list, and shows the game
 * mode name. Once the game has started, Update refreshes a next-round countdown while GameState is
 * 2. While GameState is nonzero, it also re-sorts all players by descending score each time the
 * 0.1 s timer has passed. OnGUI hands the latest sorted list to ScoreListMono to rebuild the rows.
 * OnOpen clears the countdown label and resets lastTimeSent so that the next reading is shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NGuiWdwScoreBoard : MonoBehaviour, INGuiButtonOnClick
{
    private GUIWindowManager windowManager;
    private GameManager gameManager;
    private UILabel lblTimeout;
    private UILabel lblGameMode;
    private ScoreListMono scoreList;
    /// <summary>
    /// Last countdown value written to lblTimeout; OnOpen sets it to int.MaxValue.
    /// </summary>
    private int lastTimeSent;
    private List<EntityPlayer> sortedPlayerList = new List<EntityPlayer>();
    private CountdownTimer ScoreRefreshTimer = new CountdownTimer(0.1f);
    private GUIStyle style = new GUIStyle();

    protected void Awake()
    {
        this.windowManager = (GUIWindowManager) FindObjectOfType(typeof(GUIWindowManager));
        this.gameManager = (GameManager) FindObjectOfType(typeof(GameManager));
        Transform window = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.ScoreBoard);
        this.lblTimeout = window.Find("lblTimeout").GetComponent<UILabel>();
        this.lblGameMode = window.Find("lblGameMode").GetComponent<UILabel>();
        this.scoreList = window.Find("ScoreList").GetComponent<ScoreListMono>();
        this.lblGameMode.text = this.gameManager.gameStatsManager.GetModeName();
    }

    protected void Update()
    {
        if (!this.gameManager.gameStatsManager.IsGameStarted())
        {
            return;
        }
        // The label only changes when the time limit drops below the last value shown. For
        // example, after OnOpen a limit of 10 shows "Next Round in 10s", a second 10 changes
        // nothing, and a 9 updates the label. A negative limit is clamped to 0 and shows the
        // starting message.
        if ((GameStats.GetInt(EnumGameStats.GameState) == 2) && (GameStats.GetInt(EnumGameStats.TimeLimitThisRound) < this.lastTimeSent))
        {
            this.lastTimeSent = Mathf.Max(GameStats.GetInt(EnumGameStats.TimeLimitThisRound), 0);
            if (this.lastTimeSent > 0)
            {
                this.lblTimeout.text = string.Format("Next Round in {0}s", this.lastTimeSent);
            }
            else
            {
                this.lblTimeout.text = string.Format("Starting next round...", this.lastTimeSent);
            }
        }
        if (this.gameManager.gameStatsManager.IsGameStarted() && (GameStats.GetInt(EnumGameStats.GameState) != 0))
        {
            if (this.ScoreRefreshTimer.HasPassed())
            {
                this.ScoreRefreshTimer.Restart();
                // A new list replaces the old one each refresh. OrderByDescending is stable, so
                // players with equal scores keep dictionary order.
                this.sortedPlayerList = Enumerable.ToList<EntityPlayer>(Enumerable.OrderByDescending<EntityPlayer, int>(this.gameManager.World.Players.dict.Values, x => x.Score));
            }
        }
    }

    protected void OnGUI()
    {
        // OnGUI can run several times per frame, and each call syncs the rows with the last sorted
        // list.
        this.scoreList.UpdatePlayerRows(this.sortedPlayerList);
    }

    protected void OnEnable()
    {
    }

    protected void OnOpen()
    {
        this.lblTimeout.text = string.Empty;
        // The sound plays only on a non-dedicated instance, and only in GameState 2, the same
        // state that drives the countdown.
        if (!GamePrefs.GetBool(EnumGamePrefs.DedicatedServer) && (GameStats.GetInt(EnumGameStats.GameState) == 2))
        {
            this.gameObject.audio.Play();
        }
        this.lastTimeSent = 0x7fffffff;
    }

    protected void OnClose()
    {
    }

    public void NGuiButtonOnClick(Transform _t)
    {
    }
}
