/// <summary>
/// The horde grows each day: stay alive for the given number of days.
/// </summary>
public class GameModeZombieHorde : GameMode
{
	/// <summary>
	/// Compared with survival, this table adds DayCount, which StartRound reads, turns
	/// ZombiePlayers on and leaves out BuildCreate.
	/// </summary>
	public override object[,] GetSupportedGamePrefsInfo()
	{
		// Pref, its type, its default in this mode.
		return new object[,]
		{
			{ EnumGamePrefs.GameDifficulty, typeof(int), 2 },
			{ EnumGamePrefs.DayCount, typeof(int), 7 },
			{ EnumGamePrefs.DayNightLength, typeof(int), 40 },
			{ EnumGamePrefs.ZombiePlayers, typeof(bool), true },
			{ EnumGamePrefs.EnemySpawning, typeof(bool), true },
			{ EnumGamePrefs.ZombiesRun, typeof(int), 0 },
			{ EnumGamePrefs.FriendlyFire, typeof(bool), false },
			{ EnumGamePrefs.ShowAllPlayersOnMap, typeof(bool), false },
			{ EnumGamePrefs.ServerIsPublic, typeof(bool), false },
			{ EnumGamePrefs.ServerPassword, typeof(string), "" },
			{ EnumGamePrefs.ServerPort, typeof(int), GameConstants.DefaultServerPort },
			{ EnumGamePrefs.ServerMaxPlayerCount, typeof(int), GameConstants.DefaultMaxPlayers },
		};
	}

	public override void ResetGamePrefs()
	{
		GameMode.SetDefaults(this.GetSupportedGamePrefsInfo());
	}

	public override string GetDescription()
	{
		return "gmZombieHordeDesc";
	}

	public override int GetID()
	{
		// Id 2 sets this mode apart from survival's 0.
		return 2;
	}

	public override void Init()
	{
		GameMode.InitStats();
	}

	public override string GetName()
	{
		// This is a localization key, which GameStatsManager localizes.
		return "gmZombieHorde";
	}

	public override int GetRoundCount()
	{
		return 1;
	}

	public override void StartRound(int _idx)
	{
		// DayCount and DayNightLength are read as they stand when the round starts, so changes
		// made before then count; with the defaults 7 and 40 this passes 7 × 40 × 60 = 16800 to
		// BeginRound.
		GameMode.BeginRound(GamePrefs.GetInt(EnumGamePrefs.DayCount) * GamePrefs.GetInt(EnumGamePrefs.DayNightLength) * 60);
	}

	public override void EndRound(int _idx)
	{
		// GameState 2 marks the round over, the same value survival sets.
		GameStats.Set(EnumGameStats.GameState, 2);
	}
}
