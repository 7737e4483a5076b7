/// <summary>
/// Stands for an NGUI window in GUIWindowManager: opening it shows the window's panel and sends
/// it OnOpen, closing sends OnClose and hides it. It draws nothing itself.
/// </summary>
public class NGuiWindowPanel : GUIWindow
{
    public EnumNGUIWindow window;

    // Set only for the options hub; the code gives it no use.
    public bool bFlag;

    public NGuiWindowPanel(EnumNGUIWindow _window) : this(_window, false)
    {
    }

    public NGuiWindowPanel(EnumNGUIWindow _window, bool _bFlag) : base(_window.ToString(), 0, 0, false)
    {
        this.window = _window;
        this.bFlag = _bFlag;
    }

    public override void OnOpen()
    {
        NGUIWindowManager.Instance.Open(this.window);
        this.OnShow();
    }

    public virtual void OnShow()
    {
    }

    public override void OnClose()
    {
        NGUIWindowManager.Instance.Close(this.window);
    }
}
