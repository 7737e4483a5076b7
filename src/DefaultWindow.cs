/*
 * Shows the custom input editor inside a GUI window. Each draw pass runs the base window drawing
 * first, then a Done button that closes the window, then the CustomInputs drawing.
 */
using UnityEngine;

public class DefaultWindow : GUIWindow
{
    public static string WindowName = typeof(DefaultWindow).Name;

    public DefaultWindow()
        : base(WindowName, 900, 400, true)
    {
    }

    public override void DrawWindow(bool _inputActive)
    {
        base.DrawWindow(_inputActive);

        if (GUI.Button(new Rect(250, 350, 200, 30), "Done"))
        {
            WindowManager.Close(this);
        }

        CustomInputs.Instance.MyOnGUI();
    }

    public override void OnWindowHidden()
    {
    }

    /// <summary>
    /// Reopens the controls options window first, and only then saves the custom inputs.
    /// </summary>
    public override void ReturnToControls()
    {
        WindowManager.Open(EnumNGUIWindow.OptionsControls.ToString(), true);
        CustomInputs.Instance.SaveInputs();
    }
}
