/*
 * Shows the game mode, one ranked row per player and one per team. OnOpen calls UpdateStats. That
 * snapshots the world's players, sums their kills, score and deaths into per-team arrays, and
 * sorts both lists. DrawWindow only lays out those snapshots at fixed pixel offsets, so the
 * numbers stay as they were when the window opened. The sort comparisons are created on first use
 * and cached in static fields shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class ScoreboardWindow : GUIWindow
{
	public static string ScoreboardWindowName = ((MemberInfo)typeof(ScoreboardWindow)).Name;

	private GameManager gameManager;

	private Font font;

	private List<EntityPlayer> players = new List<EntityPlayer>();

	/// <summary>
	/// Each entry is {team number, zombie kills, player kills, score, deaths}. Index 0 carries the
	/// team number so name and colour can still be found after sorting.
	/// </summary>
	private List<int[]> teamStats = new List<int[]>();

	private GUIStyle style = new GUIStyle();

	private static Comparison<EntityPlayer> playerComparison;

	private static Comparison<int[]> teamComparison;

	public ScoreboardWindow(GameManager _gm) : base(ScoreboardWindow.ScoreboardWindowName, 505, 300, true)
	{
		this.gameManager = _gm;
		this.font = (Resources.Load("Fonts/font", typeof(Font)) as Font);
		this.style.font = this.font;
	}

	public override void DrawWindow(bool _inputActive)
	{
		base.DrawWindow(_inputActive);
		// num is the x cursor, num2 the y cursor, num3 the header label width and num4 the row
		// height.
		int num = 0;
		int num2 = 10;
		int num3 = 100;
		int num4 = 28;
		this.style.fontSize = 10;
		this.style.normal.textColor = Color.white;
		this.style.fontStyle = FontStyle.Bold;
		string str = "Game type: " + GamePrefs.GetString(EnumGamePrefs.GameMode);
		GUI.Label(new Rect(20f, (float)num2, 300f, (float)num4), str, this.style);
		num2 += 30;
		this.style.fontStyle = FontStyle.Bold;
		num += 40;
		GUI.Label(new Rect((float)num, (float)num2, (float)num3, (float)num4), "Player", this.style);
		// Header labels are pulled a few pixels left of the cursor. With the cursor at 40, 260,
		// 320, 380 and 440, the headers land at 40, 242, 308, 370 and 432.
		num += 220;
		GUI.Label(new Rect((float)(num - 18), (float)num2, (float)num3, (float)num4), "Zombies", this.style);
		num += 60;
		GUI.Label(new Rect((float)(num - 12), (float)num2, (float)num3, (float)num4), "Player", this.style);
		num += 60;
		GUI.Label(new Rect((float)(num - 10), (float)num2, (float)num3, (float)num4), "Score", this.style);
		num += 60;
		GUI.Label(new Rect((float)(num - 8), (float)num2, (float)num3, (float)num4), "Died", this.style);
		num += 60;
		num2 += num4 - 5;
		this.style.fontSize = 16;
		num4 = 18;
		int num5 = 0;
		foreach (EntityPlayer current in this.players)
		{
			this.style.fontSize = 10;
			this.style.fontStyle = FontStyle.Bold;
			this.style.normal.textColor = Color.white;
			num = 20;
			// Rank is the 1-based position in the sorted list.
			GUI.Label(new Rect((float)num, (float)num2, 15f, 22f), "" + (num5 + 1) + ".", this.style);
			this.style.fontStyle = FontStyle.Normal;
			this.style.normal.textColor = current.GetTeamColor();
			num += 20;
			GUI.Label(new Rect((float)num, (float)num2, 220f, 22f), current.EntityName, this.style);
			num += 220;
			// Going right 220 and back 40 puts the zombie column at x 220. The later steps of 56,
			// 85 and 55 put the player-kill, score and death columns at 276, 361 and 416.
			num -= 40;
			// GetNumberOffset shifts x by an amount based on the value and a column factor of 10
			// or 6.
			GUI.Label(new Rect((float)(num + GameUtils.GetNumberOffset(current.KilledZombies, 10f)), (float)num2, 60f, 22f), string.Empty + current.KilledZombies, this.style);
			num += 56;
			GUI.Label(new Rect((float)(num + GameUtils.GetNumberOffset(current.KilledPlayers, 10f)), (float)num2, 60f, 22f), string.Empty + current.KilledPlayers, this.style);
			num += 85;
			GUI.Label(new Rect((float)(num + GameUtils.GetNumberOffset(current.Score, 6f)), (float)num2, 60f, 22f), string.Empty + current.Score, this.style);
			num += 55;
			GUI.Label(new Rect((float)(num + GameUtils.GetNumberOffset(current.Died, 6f)), (float)num2, 60f, 22f), string.Empty + current.Died, this.style);
			num += 60;
			num5++;
			num2 += num4;
		}
		// One extra row height leaves a blank line between the player table and the team table.
		num2 += num4;
		num4 = 28;
		this.style.fontSize = 10;
		this.style.normal.textColor = Color.white;
		this.style.fontStyle = FontStyle.Bold;
		GUI.Label(new Rect(40f, (float)num2, (float)num3, (float)num4), "Teams", this.style);
		num2 += num4 - 5;
		num5 = 0;
		foreach (int[] current2 in this.teamStats)
		{
			this.style.fontSize = 10;
			this.style.fontStyle = FontStyle.Bold;
			this.style.normal.textColor = Color.white;
			num = 20;
			// Rank is drawn 6 pixels lower because the team name beside it uses a 16-point font
			// while the rank stays at 10.
			GUI.Label(new Rect((float)num, (float)(num2 + 6), 15f, 22f), "" + (num5 + 1) + ".", this.style);
			this.style.fontSize = 16;
			this.style.fontStyle = FontStyle.Normal;
			// current2[0] is the team number and indexes both the colour table and the name table.
			this.style.normal.textColor = GameConstants.TeamColors[current2[0]];
			num += 20;
			GUI.Label(new Rect((float)num, (float)num2, 220f, 22f), GameConstants.TeamNames[current2[0]], this.style);
			num += 220;
			num -= 40;
			GUI.Label(new Rect((float)(num + GameUtils.GetNumberOffset(current2[1], 10f)), (float)num2, 60f, 22f), string.Empty + current2[1], this.style);
			num += 56;
			GUI.Label(new Rect((float)(num + GameUtils.GetNumberOffset(current2[2], 10f)), (float)num2, 60f, 22f), string.Empty + current2[2], this.style);
			// Team columns use steps of 56, 65 and 50, giving x 220, 276, 341 and 391, which
			// differ from the player columns.
			num += 65;
			GUI.Label(new Rect((float)(num + GameUtils.GetNumberOffset(current2[3], 10f)), (float)num2, 60f, 22f), string.Empty + current2[3], this.style);
			num += 50;
			GUI.Label(new Rect((float)(num + GameUtils.GetNumberOffset(current2[4], 10f)), (float)num2, 60f, 22f), string.Empty + current2[4], this.style);
			num += 60;
			num5++;
			num2 += num4;
		}
	}

	private void UpdateStats()
	{
		// Rebuilt on every call, so reopening the window does not add to old totals.
		this.teamStats.Clear();
		// One entry per team number from 0 to MaxTeamNumber inclusive. With MaxTeamNumber 4 there
		// are five entries, and before sorting entry n is team n.
		for (int i = 0; i < GameConstants.MaxTeamNumber + 1; i++)
		{
			int[] item = new int[5];
			item[0] = i;
			this.teamStats.Add(item);
		}
		this.players.Clear();
		foreach (KeyValuePair<int, EntityPlayer> current in this.gameManager.World.Players)
		{
			this.players.Add(current.Value);
			// Totals are added by indexing with TeamNumber, which works only because the list is
			// still in creation order; sorting comes afterwards.
			this.teamStats[current.Value.TeamNumber][1] += current.Value.KilledZombies;
			this.teamStats[current.Value.TeamNumber][2] += current.Value.KilledPlayers;
			this.teamStats[current.Value.TeamNumber][3] += current.Value.Score;
			this.teamStats[current.Value.TeamNumber][4] += current.Value.Died;
		}
		List<EntityPlayer> playerList = this.players;
		if (ScoreboardWindow.playerComparison == null)
		{
			// Descending by zombie kills, then by score. The third check repeats the first, so
			// players tied on both compare equal, and List.Sort may place them in either order.
			ScoreboardWindow.playerComparison = delegate(EntityPlayer p1, EntityPlayer p2)
			{
				int num = 0;
				num = Math.Sign(p2.KilledZombies - p1.KilledZombies);
				if (num == 0)
				{
					num = Math.Sign(p2.Score - p1.Score);
				}
				if (num == 0)
				{
					num = Math.Sign(p2.KilledZombies - p1.KilledZombies);
				}
				return num;
			};
		}
		playerList.Sort(ScoreboardWindow.playerComparison);
		List<int[]> teamList = this.teamStats;
		if (ScoreboardWindow.teamComparison == null)
		{
			// Same ordering for teams: zombie kills (index 1), then score (index 3). Teams with no
			// players stay in the list with all-zero totals.
			ScoreboardWindow.teamComparison = delegate(int[] t1, int[] t2)
			{
				int num = 0;
				num = Math.Sign(t2[1] - t1[1]);
				if (num == 0)
				{
					num = Math.Sign(t2[3] - t1[3]);
				}
				if (num == 0)
				{
					num = Math.Sign(t2[1] - t1[1]);
				}
				return num;
			};
		}
		teamList.Sort(ScoreboardWindow.teamComparison);
	}

	public override void OnOpen()
	{
		// This is the only place stats are gathered, so the board shows a snapshot taken at
		// opening.
		this.UpdateStats();
	}
}
