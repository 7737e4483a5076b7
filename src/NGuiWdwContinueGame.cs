/*
 * Drives the continue-game window. On wake it finds its buttons and confirm panel under the
 * window's transform and registers itself as their click delegate. Each click is then routed by
 * comparing the clicked transform with the stored ones. Start saves options and starts a server,
 * and a failure is shown through the main menu window. Delete opens a confirm step whose confirm
 * button removes the chosen save folder and rebuilds the list.
 */
using UnityEngine;
using System.IO;

public class NGuiWdwContinueGame : MonoBehaviour, INGuiButtonOnClick
{
    private GUIWindowManager windowManager;
    private Transform btnStart;
    private Transform btnBack;
    private Transform btnDelete;
    private Transform btnConfirm;
    private Transform btnCancel;
    private Transform pnlConfirm;
    private MonoGameOptionPanel cGameOptions;
    
    // Use this for initialization
    protected void Awake ()
    {
    	windowManager = (GUIWindowManager)FindObjectOfType (typeof(GUIWindowManager));
    	Transform curWdw = NGUIWindowManager.Instance.GetWindow (EnumNGUIWindow.ContinueGame); 
        
        btnStart = curWdw.Find ("btnStart");
        if (btnStart) {
            btnStart.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }
        
        btnBack = curWdw.Find ("btnBack");
        if (btnBack) {
            btnBack.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }

        btnDelete = curWdw.Find("btnDelete");
        if (btnDelete)
        {
            btnDelete.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }
        
        // Missing buttons are skipped by the null checks, but the confirm panel and the options
        // panel are used directly, so both must exist under the window.
        pnlConfirm = curWdw.Find ("pnlConfirm");
        cGameOptions = curWdw.Find("GameOptionsPanel").GetComponent<MonoGameOptionPanel>();

        btnConfirm = pnlConfirm.FindChild("btnConfirm");
        if (btnConfirm)
        {
            btnConfirm.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }

        btnCancel = pnlConfirm.FindChild("btnCancel");
        if (btnCancel)
        {
            btnCancel.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }
}

    /// <summary>
    /// A transform that matches none of the stored buttons falls through every branch and does
    /// nothing.
    /// </summary>
    public void NGuiButtonOnClick(Transform _t)
    {
        if(_t == btnStart)
        {
            windowManager.Close(EnumNGUIWindow.ContinueGame.ToString());
            cGameOptions.SaveGameOptions();
            // Allows 32 connections. NAT is used only when there is no public address, NAT is not
            // disabled in the prefs, and the server is marked public.
            NetworkConnectionError networkError = Network.InitializeServer(32, GamePrefs.GetInt(EnumGamePrefs.ServerPort), !Network.HavePublicAddress() && !GamePrefs.GetBool(EnumGamePrefs.DisableNAT) && GamePrefs.GetBool(EnumGamePrefs.ServerIsPublic));
            if(networkError != NetworkConnectionError.NoError)
            {
                MainMenuWindow cError = (MainMenuWindow)windowManager.GetWindow(MainMenuWindow.ID);
                cError.title = "Error initialising server: ";
                cError.error = string.Empty + networkError;
                windowManager.Open((GUIWindow)cError, true);
            }            
        }
        else if (_t == btnBack)
        {
            windowManager.Close(EnumNGUIWindow.ContinueGame.ToString());
            windowManager.Open(EnumNGUIWindow.TitleMenu.ToString(), true);
        }  
        else if (_t == btnDelete)        {
            // Dims the save list to alpha 0.23 while the confirm panel is shown. Confirm and
            // cancel both restore it to 1.
            cGameOptions.SaveGameList.parent.gameObject.GetComponent<UIPanel>().alpha = 0.23f;
            pnlConfirm.gameObject.SetActive(true);
        }
        else if (_t == btnConfirm)
        {
            cGameOptions.SaveGameList.parent.gameObject.GetComponent<UIPanel>().alpha = 1f;
            pnlConfirm.gameObject.SetActive(false);
            // Recursively deletes the folder Data/Worlds/<GameWorld>/Saves/<GameName> for the
            // names currently in the prefs. The list is rebuilt afterwards so the deleted save no
            // longer appears.
            Directory.Delete(GameUtils.GetGamePath("Data/Worlds") + "/" + GamePrefs.GetString(EnumGamePrefs.GameWorld) + "/Saves/" + GamePrefs.GetString(EnumGamePrefs.GameName), true);
            cGameOptions.SetUpSaveGameList();
        }
        else if (_t == btnCancel)
        {
            cGameOptions.SaveGameList.parent.gameObject.GetComponent<UIPanel>().alpha = 1f;
            pnlConfirm.gameObject.SetActive(false);
        }
    }
}
