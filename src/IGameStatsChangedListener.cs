/// <summary>
/// Notified with the enum key of a game stat that changed.
/// </summary>
public interface IGameStatsChangedListener {
    void OnGameStatChanged(EnumGameStats _enum);
}
