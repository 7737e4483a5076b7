/// <summary>
/// The game's running state as the scene objects ask for it.
/// </summary>
public class GameStatsManager
{
	public bool IsGameStarted()
	{
		return GameManager.IsGameStarted;
	}

	/// <summary>The localized name of the game mode of the GameMode setting.</summary>
	public string GetModeName()
	{
		string typeName = GameMode.GetTypeName(GamePrefs.GetString(EnumGamePrefs.GameMode));
		foreach (GameMode gm in GameMode.AvailGameModes)
			if (gm.GetType().Name == typeName)
				return Localization.Localize(gm.GetName());
		return typeName;
	}
}
