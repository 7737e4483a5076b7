using UnityEngine;

/// <summary>
/// The menu's message box: a title line, a message and OK, which closes it and tells the menu.
/// The texts are set as title/error in some callers and as str/info in others: one storage.
/// </summary>
public class MainMenuWindow : GUIWindow
{
    public static string DefaultWindowId = typeof(MainMenuWindow).Name;
    public static string ID = MainMenuWindow.DefaultWindowId;

    public string title = string.Empty;
    public string error = string.Empty;

    private IGUIWindowMessageBoxCallback callback;

    public MainMenuWindow(IGUIWindowMessageBoxCallback _callback) : base(DefaultWindowId, 400, 110, false)
    {
        this.callback = _callback;
    }

    public string str
    {
        get { return this.title; }
        set { this.title = value; }
    }

    public string info
    {
        get { return this.error; }
        set { this.error = value; }
    }

    public override void DrawWindow(bool _inputActive)
    {
        base.DrawWindow(_inputActive);
        this.SetPosition((Screen.width - this.mWindowRect.width) / 2f, (Screen.height - this.mWindowRect.height) / 2f);
        GUI.Label(new Rect(20f, 15f, 360f, 22f), this.title, GUIWindowManager.DefaultGUIStyle);
        GUI.Label(new Rect(20f, 40f, 360f, 22f), this.error, GUIWindowManager.DefaultGUIStyle);
        if (base.DrawButton("OK"))
            this.OnOk();
    }

    public void OnOk()
    {
        this.WindowManager.Close(this);
        this.callback.GUIWindowMessageBox_OnOkPressed();
    }
}
