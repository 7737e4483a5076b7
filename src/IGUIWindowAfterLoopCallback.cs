/// <summary>
/// Hook called after a GUI window loop has run, taking no arguments.
/// </summary>
public interface IGUIWindowAfterLoopCallback {
    void OnAfterWindowLoop();
}
