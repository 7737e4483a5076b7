/*
 * Windows are registered by id, and Open and Close keep the open ones in a list used as a stack:
 * opening takes input from the previous top window, and closing gives it to whichever window is
 * then last. Update lets each open window handle input and decide whether to close. LateUpdate
 * reports only changes in whether any modal window is open. OnGUI draws the windows from first
 * opened to last, each inside its own group.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the scene's windows by id: opens and closes them, gives the open ones their input each
/// frame and draws them in the order they were opened (the last one has the input).
/// </summary>
public class GUIWindowManager : MonoBehaviour
{
    private static GUIStyle defaultGUIStyle;

    private readonly Dictionary<string, GUIWindow> windows = new Dictionary<string, GUIWindow>();
    private readonly List<GUIWindow> openWindows = new List<GUIWindow>();

    /// <summary>Told after the frame's updates when the first modal window has opened (true) or the last one has shut (false).</summary>
    public IGUIWindowManagerEnableMouseCallback enableMouseCallback;

    private bool mouseEnabled;

    public static GUIStyle DefaultGUIStyle
    {
        get
        {
            if (defaultGUIStyle == null)
            {
                defaultGUIStyle = new GUIStyle();
                defaultGUIStyle.normal.textColor = Color.white;
            }
            return defaultGUIStyle;
        }
    }

    public void Add(string _id, GUIWindow _window)
    {
        _window.WindowManager = this;
        // An id already in use is replaced without closing the earlier window.
        this.windows[_id] = _window;
    }

    public GUIWindow GetWindow(string _id)
    {
        GUIWindow w;
        // An unknown id gives null, which Open and Close ignore; the generic overload throws
        // InvalidCastException when the window is of another type.
        this.windows.TryGetValue(_id, out w);
        return w;
    }

    public T GetWindow<T>(string _id) where T : GUIWindow
    {
        return (T)this.GetWindow(_id);
    }

    public void Open(string _id, bool _bModal)
    {
        this.Open(this.GetWindow(_id), _bModal);
    }

    public void Open(GUIWindow _window, bool _bModal)
    {
        // Reopening an open window does nothing, so its modal flag is kept and OnOpen is not
        // repeated.
        if (_window == null || _window.IsOpen)
            return;
        if (this.openWindows.Count > 0)
            this.openWindows[this.openWindows.Count - 1].SetInputActive(false);
        this.openWindows.Add(_window);
        _window.isModal = _bModal;
        _window.IsOpen = true;
        _window.SetInputActive(true);
        _window.OnOpen();
    }

    /// <summary>Closing a window that is not open does nothing.</summary>
    public void Close(string _id)
    {
        this.Close(this.GetWindow(_id));
    }

    public void Close(GUIWindow _window)
    {
        if (_window == null || !this.openWindows.Remove(_window))
            return;
        _window.IsOpen = false;
        _window.OnClose();
        _window.OnWindowHidden();
        // This runs even when the closed window was not on top, so the top window is told again
        // that it has input.
        if (this.openWindows.Count > 0)
            this.openWindows[this.openWindows.Count - 1].SetInputActive(true);
    }

    public bool IsWindowOpen(string _id)
    {
        GUIWindow w = this.GetWindow(_id);
        return w != null && w.IsOpen;
    }

    public bool IsModalWindowOpen()
    {
        foreach (GUIWindow w in this.openWindows)
            if (w.isModal)
                return true;
        return false;
    }

    public void SwitchVisible(string _id)
    {
        // Toggling always opens the window as modal.
        if (this.IsWindowOpen(_id))
            this.Close(_id);
        else
            this.Open(_id, true);
    }

    /// <summary>Centres every window on a screen of the given size.</summary>
    public void RecenterAllWindows(int _w, int _h)
    {
        // Every registered window is moved, open or not; for example, a 400×300 window on a
        // 1920×1080 screen goes to (760, 390).
        foreach (GUIWindow w in this.windows.Values)
            w.SetPosition((_w - w.WindowRect.width) / 2f, (_h - w.WindowRect.height) / 2f);
    }

    protected void Update()
    {
        // The copy lets a window close itself or open others during the loop.
        foreach (GUIWindow w in this.openWindows.ToArray())
        {
            w.HandleInput();
            w.CloseIfUnderAttack();
        }
    }

    protected void LateUpdate()
    {
        bool modal = this.IsModalWindowOpen();
        if (modal != this.mouseEnabled && this.enableMouseCallback != null)
            this.enableMouseCallback.OnGUIWindowManagerMouseEnabled(modal);
        // The flag updates even with no callback, so a callback set later hears only later
        // changes.
        this.mouseEnabled = modal;
    }

    protected void OnGUI()
    {
        GUIWindow[] open = this.openWindows.ToArray();
        for (int i = 0; i < open.Length; i++)
        {
            GUIWindow w = open[i];
            w.ResizeToContent();
            Rect r = w.WindowRect;
            // A window with zero width or height gets no box, but its content is still drawn.
            if (r.width > 0f && r.height > 0f)
                GUI.Box(r, string.Empty);
            GUI.BeginGroup(r);
            w.DrawWindow(i == open.Length - 1);
            GUI.EndGroup();
        }
    }
}
