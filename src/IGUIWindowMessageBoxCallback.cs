/// <summary>
/// Receives the OK button press from a GUI message box window.
/// </summary>
public interface IGUIWindowMessageBoxCallback {
    void GUIWindowMessageBox_OnOkPressed();
}
