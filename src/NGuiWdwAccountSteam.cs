/*
 * Drives the Steam account window. Awake finds the shared window manager and this window's
 * children, and routes button clicks to this component. Clicking start runs a Steam login and then
 * the authenticator's startup login. The authenticator's callback writes its message into the
 * static sLoginResult, and Update copies that into the feedback label every frame, so the result
 * reaches the UI by polling.
 */
using System;
using System.Xml.XPath;
using System.Xml.Schema;
using UnityEngine;

public class NGuiWdwAccountSteam : MonoBehaviour, INGuiButtonOnClick, IGamePrefsChangedListener
{
    /// <summary>
    /// Null means Update leaves the label alone; the start click sets it to empty, which blanks the
    /// label until the callback supplies a message.
    /// </summary>
    public static string sLoginResult = null;

    private GUIWindowManager windowManager;

    private Transform btnStart;
    private Transform btnExit;
    private Transform btnWebsite;
    private UILabel lblFeedback;

    protected void Awake()
    {
        this.windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));

        Transform window = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.AccountSteam);

        this.btnStart = window.Find("btnStart");
        // Each button is optional; when present, its click handler forwards clicks to
        // NGuiButtonOnClick on this component.
        if (this.btnStart)
            this.btnStart.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this; 

        this.btnExit = window.Find("btnExit");
        if (this.btnExit)
            this.btnExit.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this; 

        this.btnWebsite = window.Find("btnWebsite");
        if (this.btnWebsite)
        {
            this.btnWebsite.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this; 
            this.btnWebsite.GetComponent<NGuiButtonWWW>().url = GameConstants.cWebsite + "/support";
        }

        this.lblFeedback = window.Find("lblFeedback").GetComponent<UILabel>();
    }
		
	protected void Update () 
	{
        if (sLoginResult != null)
            this.lblFeedback.text = sLoginResult;
    }

    protected void OnEnable()
    {
        // Clears earlier feedback each time the window becomes active; a non-null sLoginResult
        // overwrites it again on the next Update.
        this.lblFeedback.text = string.Empty;

        this.btnExit.gameObject.SetActive(true);
    }

    protected void OnOpen()
    {
    }

    protected void OnClose()
    {
    }

    public void OnGamePrefChanged(EnumGamePrefs _gamePrefEnum)
    {
        if(_gamePrefEnum == EnumGamePrefs.PlayerPassword)
        {
        }
    }

    public void NGuiButtonOnClick(Transform _t)
    {
        // The activeSelf check means a hidden start button cannot trigger a login.
        if (this.btnStart.gameObject.activeSelf && _t == this.btnStart) 
        {
            // The returned bool is ignored, so the authenticator login runs whether or not Steam
            // came up.
            SingletonMonoBehaviour<SteamInterface>.Instance.Login();

            sLoginResult = string.Empty;

            SingletonMonoBehaviour<Authenticator>.Instance.LoginUserOnStartup((String _playername, bool _bLoginSuccessfull, String _msg) => {

                sLoginResult = _msg;

                // Only success moves on to the title menu; on failure the message stays visible in
                // this window.
                if (_bLoginSuccessfull)
                    this.windowManager.Open(EnumNGUIWindow.TitleMenu.ToString(), true);
            });
        } 
        else if (_t == this.btnExit)
        {
            Application.Quit(); 
        }
    }
}
