/// <summary>
/// Survive as long as you can; the world keeps what is built in it.
/// </summary>
public class GameModeSurvival : GameMode
{
	/// <summary>
	/// Rows of pref, type and this mode's default; ResetGamePrefs passes this whole table to
	/// GameMode.SetDefaults.
	/// </summary>
	public override object[,] GetSupportedGamePrefsInfo()
	{
		// Pref, its type, its default in this mode.
		return new object[,]
		{
			{ EnumGamePrefs.GameDifficulty, typeof(int), 2 },
			{ EnumGamePrefs.DayNightLength, typeof(int), 40 },
			{ EnumGamePrefs.FriendlyFire, typeof(bool), false },
			{ EnumGamePrefs.EnemySpawning, typeof(bool), true },
			{ EnumGamePrefs.ZombiesRun, typeof(int), 0 },
			{ EnumGamePrefs.BuildCreate, typeof(bool), false },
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
		return "gmSurvivalDesc";
	}

	public override int GetID()
	{
		// Survival's id is 0, which sets it apart from the horde mode's 2.
		return 0;
	}

	public override void Init()
	{
		GameMode.InitStats();
	}

	public override string GetName()
	{
		// This is a key rather than display text: GameStatsManager passes GetName through
		// Localization.Localize.
		return "gmSurvival";
	}

	public override int GetRoundCount()
	{
		return 1;
	}

	public override void StartRound(int _idx)
	{
		// There is only one round, so _idx goes unused, and BeginRound gets 0 where the horde mode
		// passes its day count times day length times 60.
		GameMode.BeginRound(0);
	}

	public override void EndRound(int _idx)
	{
		// GameStats documents GameState 2 as round over.
		GameStats.Set(EnumGameStats.GameState, 2);
	}
}
