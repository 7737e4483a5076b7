/// <summary>
/// The game's running state as the scene objects ask for it.
/// </summary>
public class GameStatsManager
{
	public bool IsGameStarted()
	{
		return GameManager.IsGameStarted;
	}
}
