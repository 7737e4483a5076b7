public abstract class GameMode
{
	public abstract object[,] GetSupportedGamePrefsInfo();

	public abstract void ResetGamePrefs();

	public abstract string GetDescription();

	public abstract int GetID();

	public abstract void Init();

	public abstract string GetName();

	public abstract int GetRoundCount();

	public abstract void StartRound(int _idx);

	public abstract void EndRound(int _idx);

	/// <summary>
	/// GetTypeName and GetID scan this array in order and take the first match.
	/// </summary>
	public static GameMode[] AvailGameModes = new GameMode[]
	{
		new GameModeSurvival(),
		new GameModeDeathmatch(),
		new GameModeZombieHorde()
	};

	/// <summary>The type name of the mode with that id ("-gamemode=1"); other text stands as it is.</summary>
	public static string GetTypeName(string _mode)
	{
		foreach (GameMode gm in AvailGameModes)
			if (gm.GetID().ToString() == _mode)
				return gm.GetType().Name;
		return _mode;
	}

	/// <summary>The id of the mode of that type name; -1 for none.</summary>
	public static int GetID(string _typeName)
	{
		foreach (GameMode gm in AvailGameModes)
			if (gm.GetType().Name == _typeName)
				return gm.GetID();
		return -1;
	}

	/// <summary>Sets each pref of a GetSupportedGamePrefsInfo table to its default (column 2).</summary>
	protected static void SetDefaults(object[,] _info)
	{
		// Each row holds an EnumGamePrefs in column 0 and its default value in column 2. Column 1
		// is not read here.
		for (int i = 0; i < _info.GetLength(0); i++)
			GamePrefs.Set((EnumGamePrefs)_info[i, 0], _info[i, 2]);
	}

	/// <summary>The map shows every player and building is free as the game's prefs say.</summary>
	protected static void InitStats()
	{
		GameStats.Set(EnumGameStats.IsShowAllPlayersOnMap, GamePrefs.GetBool(EnumGamePrefs.ShowAllPlayersOnMap));
		GameStats.Set(EnumGameStats.IsCheatMode, GamePrefs.GetBool(EnumGamePrefs.BuildCreate));
	}

	/// <summary>A round is played (state 1) for the given seconds, 0 for no limit.</summary>
	protected static void BeginRound(int _seconds)
	{
		GameStats.Set(EnumGameStats.TimeLimitThisRound, _seconds);
		GameStats.Set(EnumGameStats.GameState, 1);
	}
}
