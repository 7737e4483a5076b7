using UnityEngine;

/// <summary>
/// Finds the NGUI windows of the scene under it: the panel of a window is the child named "wdw"
/// and the window's name, found even while it is hidden. The last one to wake is the Instance.
/// </summary>
public class NGUIWindowManager : MonoBehaviour
{
    public static NGUIWindowManager Instance;

    public Transform NGuiInvGridLootContainer;

    protected void Awake()
    {
        Instance = this;
    }

    public Transform GetWindow(EnumNGUIWindow _window)
    {
        return base.transform.FindInChilds("wdw" + _window.ToString());
    }

    /// <summary>Shows the window's panel and sends it OnOpen.</summary>
    public Transform Open(EnumNGUIWindow _window)
    {
        Transform t = this.GetWindow(_window);
        if (t != null)
        {
            t.gameObject.SetActive(true);
            t.gameObject.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);
        }
        return t;
    }

    /// <summary>Sends the window's panel OnClose and hides it.</summary>
    public void Close(EnumNGUIWindow _window)
    {
        Transform t = this.GetWindow(_window);
        if (t != null)
        {
            t.gameObject.SendMessage("OnClose", SendMessageOptions.DontRequireReceiver);
            t.gameObject.SetActive(false);
        }
    }

    public void Show(Transform _t, bool _bShow)
    {
        _t.gameObject.SetActive(_bShow);
    }

    public void Show(EnumNGUIWindow _window, bool _bShow)
    {
        this.Show(this.GetWindow(_window), _bShow);
    }

    public bool IsShowing(Transform _t)
    {
        return _t.gameObject.activeSelf;
    }

    public bool IsShowing(EnumNGUIWindow _window)
    {
        return this.IsShowing(this.GetWindow(_window));
    }

    /// <summary>Sets the text of the window's label; null clears it.</summary>
    public void SetLabelText(EnumNGUIWindow _window, string _text)
    {
        this.GetWindow(_window).GetComponent<UILabel>().text = (_text != null) ? _text : string.Empty;
    }
}
