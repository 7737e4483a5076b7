/// <summary>
/// Players fight each other for frags until the match time or the frag limit runs out.
/// </summary>
public class GameModeDeathmatch : GameMode
{
	/// <summary>
	/// The rows follow Creative's layout but add match rules. MatchLength defaults to 10, and
	/// StartRound scales it by 60. FragLimit defaults to 20 and is not read anywhere in this class.
	/// </summary>
	public override object[,] GetSupportedGamePrefsInfo()
	{
		// Pref, its type, its default in this mode.
		return new object[,]
		{
			{ EnumGamePrefs.GameDifficulty, typeof(int), 2 },
			{ EnumGamePrefs.MatchLength, typeof(int), 10 },
			{ EnumGamePrefs.FragLimit, typeof(int), 20 },
			{ EnumGamePrefs.RebuildMap, typeof(bool), false },
			{ EnumGamePrefs.FriendlyFire, typeof(bool), true },
			{ EnumGamePrefs.EnemySpawning, typeof(bool), true },
			{ EnumGamePrefs.ZombiePlayers, typeof(bool), false },
			{ EnumGamePrefs.DayNightLength, typeof(int), 40 },
			{ EnumGamePrefs.ShowAllPlayersOnMap, typeof(bool), true },
			{ EnumGamePrefs.ServerIsPublic, typeof(bool), false },
			{ EnumGamePrefs.ServerPassword, typeof(string), "" },
			{ EnumGamePrefs.ServerPort, typeof(int), GameConstants.DefaultServerPort },
			{ EnumGamePrefs.ServerMaxPlayerCount, typeof(int), GameConstants.DefaultMaxPlayers },
		};
	}

	public override void ResetGamePrefs()
	{
		// This restores every row of the table above through GameMode.SetDefaults.
		GameMode.SetDefaults(this.GetSupportedGamePrefsInfo());
	}

	public override string GetDescription()
	{
		return "gmDeathmatchDesc";
	}

	public override int GetID()
	{
		return 1;
	}

	public override void Init()
	{
		GameMode.InitStats();
	}

	public override string GetName()
	{
		return "gmDeathmatch";
	}

	public override int GetRoundCount()
	{
		// There is only one round, so StartRound and EndRound never use _idx.
		return 1;
	}

	public override void StartRound(int _idx)
	{
		// MatchLength is read when the round starts and multiplied by 60. With the default of 10,
		// BeginRound receives 600, so a pref changed later applies only to the next round.
		GameMode.BeginRound(GamePrefs.GetInt(EnumGamePrefs.MatchLength) * 60);
	}

	public override void EndRound(int _idx)
	{
		// GameState is set to 2 here, just as in Creative.
		GameStats.Set(EnumGameStats.GameState, 2);
	}
}
