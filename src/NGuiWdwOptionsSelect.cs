/*
 * Options menu controller. Awake finds the window manager and the OptionsSelect window, looks up
 * six named buttons in it, and registers itself as their click delegate. Clicks come back through
 * NGuiButtonOnClick. It compares the clicked transform with the stored references, closes the
 * options menu, and opens the matching sub-window, the title menu or the account window. Awake
 * must run before any click can be routed, because the button fields are only set there.
 */
using UnityEngine;

public class NGuiWdwOptionsSelect : MonoBehaviour, INGuiButtonOnClick
{
    /// <summary>
    /// Found by type in Awake and used by every click branch to close and open windows by their
    /// enum name string.
    /// </summary>
    private GUIWindowManager windowManager;
    private Transform buttonGraphics;
    private Transform buttonAudio;
    private Transform buttonControls;
    private Transform buttonPlayer;
    private Transform btnMyAccount;
    private Transform buttonBack;
    public NGuiWdwOptionsSelect()
    {
    }
	
    protected void Awake()
    {
        windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));
        // Buttons are looked up by child name under this window, so renaming a child in the scene
        // breaks the lookup.
        Transform window = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.OptionsSelect);
        buttonGraphics = window.Find("btnGraphics").transform;
        if(buttonGraphics != null)
        {
            // This routes the button's clicks to NGuiButtonOnClick below.
            buttonGraphics.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }
        buttonAudio = window.Find("btnAudio").transform;
        if(buttonAudio != null)
        {
            buttonAudio.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }
        buttonControls = window.Find("btnControls").transform;
        if(buttonControls != null)
        {
            buttonControls.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }
        buttonPlayer = window.Find("btnPlayer").transform;
        if(buttonPlayer != null)
        {
            buttonPlayer.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }
        btnMyAccount = window.Find("btnMyAccount").transform;
        if(btnMyAccount != null)
        {
            btnMyAccount.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }
        buttonBack = window.Find("btnBack").transform;
        if(buttonBack != null)
        {
            buttonBack.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }
    }
    
    public void NGuiButtonOnClick(Transform _t)
    {
        // The branches compare references, so a click only matches the exact transforms cached in
        // Awake; any other transform falls through and does nothing.
        if(_t == buttonGraphics)
        {
            // The options menu is closed before the target opens, so both are never open together.
            windowManager.Close(EnumNGUIWindow.OptionsSelect.ToString());
            windowManager.Open(EnumNGUIWindow.OptionsGraphics.ToString(), true);
        }
        else if(_t == buttonAudio)
        {
            windowManager.Close(EnumNGUIWindow.OptionsSelect.ToString());
            windowManager.Open(EnumNGUIWindow.OptionsAudio.ToString(), true);
        }
        else if(_t == buttonControls)
        {
            windowManager.Close(EnumNGUIWindow.OptionsSelect.ToString());
            windowManager.Open(EnumNGUIWindow.OptionsControls.ToString(), true);
        }
        else if(_t == buttonPlayer)
        {
            windowManager.Close(EnumNGUIWindow.OptionsSelect.ToString());
            windowManager.Open(EnumNGUIWindow.OptionsPlayer.ToString(), true);
        }
        else if(_t == btnMyAccount)
        {
            // The account branch is the only one that does extra work before switching windows.
            SteamServerModeNotice.SendResponse();
            windowManager.Close(EnumNGUIWindow.OptionsSelect.ToString());
            windowManager.Open(EnumNGUIWindow.AccountSteam.ToString(), true);
        }
        else if(_t == buttonBack)
        {
            windowManager.Close(EnumNGUIWindow.OptionsSelect.ToString());
            windowManager.Open(EnumNGUIWindow.TitleMenu.ToString(), true);
        }
    }
}
