/// <summary>
/// Keys of the game statistics that GameStats reads and sets.
/// </summary>
public enum EnumGameStats
{
    GameState,
    IsCheatMode,
    IsVersionCheckDone,
    IsShowAllPlayersOnMap,
    TimeLimitThisRound
}
