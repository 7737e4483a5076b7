/*
 * Draws a centred 500 by 60 window with a caption, an optional second line and a progress bar. The
 * setters only store values and mark the text sizes dirty; DrawWindow re-centres the window,
 * re-measures the text when it is dirty and draws. SetText clears the sub-text and the escape
 * action, so call it before SetSubText or SetEscapeAction.
 */
using UnityEngine;

public class ProgressDialog : GUIWindow
{
    public static string DefaultWindowId = typeof(ProgressDialog).Name;
    public delegate void EscapeHandler();

    private string subText;
    /// <summary>
    /// A negative value hides the bar; SetProgress caps values above 1 but lets negative values
    /// through.
    /// </summary>
    private float progress;
    private Vector2 textSize = Vector2.zero;
    private Vector2 subTextSize = Vector2.zero;
    private GUIStyle progressBarStyle;
    private bool bSizesDirty;
    private string text = string.Empty;
    private EscapeHandler escapeHandler;

    public ProgressDialog() : this(DefaultWindowId)
    {
    }

    public ProgressDialog(string _id) : base(_id, 500, 60, true)
    {
        // A 1x1 texture stretched by the style gives the bar its solid fill colour.
        Texture2D texture2D = new Texture2D(1, 1);
        texture2D.SetPixel(0, 0, new Color(0.34f, 0.56f, 0.53f, 1f));
        texture2D.Apply();
        this.progressBarStyle = new GUIStyle();
        this.progressBarStyle.normal.background = texture2D;
    }

    public override void DrawWindow(bool _inputActive)
    {
        base.DrawWindow(_inputActive);
        this.SetPosition(((float)Screen.width - base.WindowRect.width) / 2f, ((float)Screen.height - base.WindowRect.height) / 2f);
        if (this.bSizesDirty)
        {
            this.bSizesDirty = false;
            this.textSize = GUIWindowManager.DefaultGUIStyle.CalcSize(new GUIContent(text));
            if (this.subText != null)
            {
                this.subTextSize = GUIWindowManager.DefaultGUIStyle.CalcSize(new GUIContent(this.subText));
            }
        }
        // Centres the label in the 500-pixel width: a 200-pixel-wide text starts at x 150.
        GameUtils.DrawLabelWithShadow(new Rect((500f - this.textSize.x) / 2f, 23f, 300f, 60f), this.text, GUIWindowManager.DefaultGUIStyle, Color.black, Color.white);
        if (this.subText != null)
        {
            GameUtils.DrawLabelWithShadow(new Rect((500f - this.subTextSize.x) / 2f, 39f, 300f, 60f), this.subText, GUIWindowManager.DefaultGUIStyle, Color.black, Color.white);
        }
        if (this.progress >= 0f)
        {
            GUI.Box(new Rect(24f, 43f, 452f, 7f), string.Empty);
            // The fill width scales with progress: 0.5 gives 225 of the 450 pixels inside the
            // 452-wide outline.
            GUI.Box(new Rect(25f, 44f, 450f * this.progress, 5f), string.Empty, this.progressBarStyle);
        }
    }

    public override void HandleInput()
    {
        base.HandleInput();
        // GetKey is true on every frame the key is held, so the handler can run repeatedly.
        if (this.escapeHandler != null && Input.GetKey(KeyCode.Escape))
        {
            this.escapeHandler();
        }
    }

    public override void ResetProgress()
    {
        // Only positive progress is reset, so a hidden bar stays hidden.
        if (this.progress > 0f)
        {
            this.progress = 0f;
        }
    }

    public void SetProgress(float _progress)
    {
        this.progress = _progress;
        if (this.progress > 1f)
        {
            this.progress = 1f;
        }
    }

    public void SetText(string _text)
    {
        this.text = _text;
        this.subText = null;
        this.escapeHandler = null;
        this.bSizesDirty = true;
    }

    public void SetSubText(string _text)
    {
        this.subText = _text;
        this.bSizesDirty = true;
    }

    public void SetEscapeAction(EscapeHandler _escapeDelegate)
    {
        this.escapeHandler = _escapeDelegate;
    }
}
