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

	public static GameMode[] AvailGameModes = new GameMode[]
	{
		new GameModeSurvival(),
		new GameModeDeathmatch(),
		new GameModeZombieHorde()
	};
}
