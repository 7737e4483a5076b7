/// <summary>
/// Told by the GUI window manager when its mouse is enabled or disabled.
/// </summary>
public interface IGUIWindowManagerEnableMouseCallback {
    void OnGUIWindowManagerMouseEnabled(bool _bEnabled);
}
