using UnityEngine;

/// <summary>
/// A window of the engine's immediate GUI, kept by GUIWindowManager: the manager opens and closes
/// it, lets it handle input each frame and draws it at its rectangle while it is open.
/// </summary>
public class GUIWindow
{
    public string id;
    public GUIWindowManager WindowManager;
    public bool IsOpen;
    public bool isModal;
    protected Rect mWindowRect;

    public GUIWindow(string _id, int _w, int _h, bool _resizable)
    {
        this.id = _id;
        this.mWindowRect = new Rect((Screen.width - _w) / 2f, (Screen.height - _h) / 2f, _w, _h);
    }

    /// <summary>The window's rectangle (the same storage as mWindowRect).</summary>
    public ref Rect WindowRect
    {
        get { return ref this.mWindowRect; }
    }

    public void SetPosition(float _x, float _y)
    {
        this.mWindowRect.x = _x;
        this.mWindowRect.y = _y;
    }

    public void MinWindowSize(float _w, float _h)
    {
        this.mWindowRect.width = Mathf.Max(this.mWindowRect.width, _w);
        this.mWindowRect.height = Mathf.Max(this.mWindowRect.height, _h);
    }

    /// <summary>A button centred at the bottom of the window.</summary>
    public bool DrawButton(string _text)
    {
        return GUI.Button(new Rect((this.mWindowRect.width - 100f) / 2f, this.mWindowRect.height - 30f, 100f, 24f), _text);
    }

    public bool GUILayoutButton(string _text)
    {
        return GUILayout.Button(_text);
    }

    /// <summary>Drawn inside the window's group, so coordinates are relative to the window.</summary>
    public virtual void DrawWindow(bool _inputActive)
    {
        this.DrawContent(_inputActive);
    }

    public virtual void DrawContent(bool _inputActive)
    {
    }

    public virtual void OnOpen()
    {
        this.ResetProgress();
    }

    public virtual void OnClose()
    {
        this.ReturnToControls();
    }

    public virtual void HandleInput()
    {
    }

    public virtual void ResizeToContent()
    {
    }

    public virtual void SetInputActive(bool _inputActive)
    {
    }

    public virtual void CloseIfUnderAttack()
    {
    }

    public virtual void OnWindowHidden()
    {
    }

    /// <summary>A window opened from the controls options goes back there when it closes.</summary>
    public virtual void ReturnToControls()
    {
    }

    public virtual void ResetProgress()
    {
    }
}
