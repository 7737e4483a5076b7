/// <summary>
/// State of the running game (not saved): GameState is 0 while loading, 1 running, 2 round over.
/// </summary>
public class GameStats
{
    private static readonly object[] values = new object[] { 0, false, false, false, 0 };

    public static int GetInt(EnumGameStats _e) { return (int)values[(int)_e]; }

    public static bool GetBool(EnumGameStats _e) { return (bool)values[(int)_e]; }

    public static void Set(EnumGameStats _e, int _value) { values[(int)_e] = _value; }

    public static void Set(EnumGameStats _e, bool _value) { values[(int)_e] = _value; }
}
