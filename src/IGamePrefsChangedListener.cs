/// <summary>
/// Notified with the enum key of a game preference that changed.
/// </summary>
public interface IGamePrefsChangedListener {
    void OnGamePrefChanged(EnumGamePrefs _enum);
}
