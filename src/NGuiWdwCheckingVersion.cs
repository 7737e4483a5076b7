/*
 * Shows the result of the version check held in PlayerDataSaver.sCheckVersionResult. When the
 * check passes, or the user presses start, it closes itself and hands over to the main menu's
 * startup login. Update polls that string every frame: exactly OK continues automatically, OK
 * followed by more text reports a newer version, NOK reports an expired version, and any other
 * non-empty text is shown as it is.
 */
using System.Xml.XPath;
using System.Xml.Schema;
using UnityEngine;

public class NGuiWdwCheckingVersion : MonoBehaviour, INGuiButtonOnClick
{
    private GUIWindowManager windowManager;

    private Transform btnStart;
    private Transform btnWebsite;

    private UILabel lblText;

    private MainMenuMono mainMenu;

    protected void Awake()
    {
        this.mainMenu = (MainMenuMono)FindObjectOfType(typeof(MainMenuMono));
        this.windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));

        Transform window = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.CheckingVersion);

        this.btnStart = window.Find("btnStart");
        if (this.btnStart)
            this.btnStart.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this; 

        this.btnWebsite = window.Find("btnWebsite");
        if (this.btnWebsite)
            this.btnWebsite.GetComponent<NGuiButtonWWW>().url = GameConstants.cWikiDownloads;

        this.lblText = window.Find("lblText").GetComponent<UILabel>();
    }

    protected void Update()
    {
        // The StartsWith test must come before the other branches, so a result that begins with OK
        // but carries a version is read as an update notice and not printed raw.
        if (PlayerDataSaver.sCheckVersionResult.StartsWith(PlayerDataSaver.OK))
        {
            if (PlayerDataSaver.sCheckVersionResult.Equals(PlayerDataSaver.OK))
            {
                this.windowManager.Close(EnumNGUIWindow.CheckingVersion.ToString());
                this.mainMenu.BeginStartupLogin();
            }
            else
            {
                // Takes everything after the first '#'; for example, OK followed by "#1.2" shows
                // "1.2". With no '#', IndexOf gives -1 and the whole string is shown.
                string newVersion = PlayerDataSaver.sCheckVersionResult.Substring(PlayerDataSaver.sCheckVersionResult.IndexOf('#') + 1);
                this.lblText.text = "A newer version is available:\n" + newVersion;
            }
        }
        else if (PlayerDataSaver.sCheckVersionResult.Equals(PlayerDataSaver.NOK))
        {
            this.lblText.text = "This version is not valid any more!\nPlease download a current version.";
        }
        else if (PlayerDataSaver.sCheckVersionResult.Length > 0)
        {
            this.lblText.text = PlayerDataSaver.sCheckVersionResult;
        }
    }

    protected void OnEnable()
    {
        // Re-shown on every enable, which lets the user continue even when a newer version is
        // reported.
        this.btnStart.gameObject.SetActive(true);
    }

    protected void OnOpen()
    {
    }

    protected void OnClose()
    {
    }

    public void NGuiButtonOnClick(Transform _t)
    {
        if (this.btnStart.gameObject.activeSelf && _t == this.btnStart) //only if start button is on
        {
            // Same two steps, in the same order, as the automatic path in Update.
            this.windowManager.Close(EnumNGUIWindow.CheckingVersion.ToString());
            this.mainMenu.BeginStartupLogin();
        }
    }
}
