/// <summary>
/// Build freely: every block is at hand and no enemy spawns.
/// </summary>
public class GameModeCreative : GameMode
{
	/// <summary>
	/// Each row is a pref, its type and this mode's default. ResetGamePrefs hands the whole table
	/// to GameMode.SetDefaults, so any row added here is reset along with the others.
	/// </summary>
	public override object[,] GetSupportedGamePrefsInfo()
	{
		// Pref, its type, its default in this mode.
		return new object[,]
		{
			{ EnumGamePrefs.BuildCreate, typeof(bool), true },
			{ EnumGamePrefs.EnemySpawning, typeof(bool), false },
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
		// A fresh table is built from GetSupportedGamePrefsInfo on each call.
		GameMode.SetDefaults(this.GetSupportedGamePrefsInfo());
	}

	public override string GetDescription()
	{
		return "gmCreativeDesc";
	}

	public override int GetID()
	{
		// Deathmatch returns 1, so the two modes have distinct IDs.
		return 3;
	}

	public override void Init()
	{
		GameMode.InitStats();
	}

	public override string GetName()
	{
		return "gmCreative";
	}

	public override int GetRoundCount()
	{
		return 1;
	}

	public override void StartRound(int _idx)
	{
		// Unlike Deathmatch, which passes MatchLength times 60, Creative always passes 0 and
		// ignores _idx.
		GameMode.BeginRound(0);
	}

	public override void EndRound(int _idx)
	{
		// This is the same GameState value that Deathmatch sets in EndRound.
		GameStats.Set(EnumGameStats.GameState, 2);
	}
}
