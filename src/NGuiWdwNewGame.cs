/*
 * Handles the new-game dialog's buttons. Awake finds the start, back and reset buttons and the
 * game options panel and makes this object their click handler, while OnOpen and OnClose add and
 * remove it as a game preference listener. Start closes the dialog, persists the game mode, saves
 * the panel's options and starts a server, showing an error in the main menu window if that fails.
 * Back returns to the title menu, and reset restores the panel defaults.
 */
using System;
using UnityEngine;


public class NGuiWdwNewGame : MonoBehaviour, INGuiButtonOnClick, IGamePrefsChangedListener
{
	private GUIWindowManager windowManager;
	private Transform btnStart;
	private Transform btnBack;
	private Transform btnResetGameOptions;
    private Transform goGameOptionsPanel;
    private MonoGameOptionPanel goGameOptions;

    private NGuiListWorlds lstWorlds;
	private UIInput edtWorldName;
    private UICheckbox cbxSelectWorld;
    private UICheckbox cbxSelectGame;
    private UICheckbox cbxCreateArea;
    private UILabel lblSaveGameName;
    private bool bFirstTime = true;


	protected void Awake()
	{
        windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));
        Transform wdw = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.NewGame);
        btnStart = wdw.Find ("btnStart");
        if (btnStart)
			btnStart.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;

        btnBack = wdw.Find ("btnBack");
        if (btnBack)
			btnBack.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;

        btnResetGameOptions = wdw.Find("btnResetGameOptions");
        if (btnResetGameOptions)
            btnResetGameOptions.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;

        goGameOptionsPanel = wdw.Find("GameOptionsPanel");
        // goGameOptions stays null when the dialog has no GameOptionsPanel child.
        if (goGameOptionsPanel)
            goGameOptions = goGameOptionsPanel.GetComponent<MonoGameOptionPanel>();
    }

    private void Refresh()
    {
    }

    protected void OnEnable()
    {
        if (!bFirstTime)
            Refresh();
    }
    protected void OnOpen()
	{
		GamePrefs.AddChangeListener(this);
	}
    protected void OnClose()
	{
		GamePrefs.RemoveChangeListener(this);
	}

	public void NGuiButtonOnClick (Transform _t)
	{
        // Start only acts while its button is active.
        if (btnStart.gameObject.activeSelf && _t == btnStart)
        {
            windowManager.Close (EnumNGUIWindow.NewGame.ToString());

            // The game mode is marked persistent and the options are saved before the server
            // starts, so both are stored even if initialisation fails.
            GamePrefs.SetPersistent(EnumGamePrefs.GameMode, true);
            goGameOptions.SaveGameOptions();

            // Allows up to 32 connections on the configured port; NAT is requested only when the
            // machine has no public address, NAT is not disabled and the server is public.
            NetworkConnectionError error = Network.InitializeServer (32, GamePrefs.GetInt(EnumGamePrefs.ServerPort),
				!Network.HavePublicAddress() && !GamePrefs.GetBool(EnumGamePrefs.DisableNAT) && GamePrefs.GetBool(EnumGamePrefs.ServerIsPublic));
			if (error == NetworkConnectionError.NoError)
                return;

			// A failed start reuses the main menu window to show the error text.
			MainMenuWindow windowEscapeMenu = (MainMenuWindow)windowManager.GetWindow (MainMenuWindow.ID);
			windowEscapeMenu.str = "Error initialising server: ";
			windowEscapeMenu.info = String.Empty + error;
			windowManager.Open (windowEscapeMenu, true);
        }
        else if (_t == btnBack)
        {
            windowManager.Close (EnumNGUIWindow.NewGame.ToString());
            windowManager.Open (EnumNGUIWindow.TitleMenu.ToString(), true);
            return;
        }
        else if (_t == btnResetGameOptions)
        {
            // Only the options panel is reset; the dialog stays open.
            goGameOptions.ResetToDefaults();
            return;
        }
	}

	public void OnListSelected ()
	{
	}

    #region IGamePrefsChangedListener implementation

    public void OnGamePrefChanged(EnumGamePrefs _gamePrefEnum)
    {
    }

    #endregion

    void UpdateButtons ()
    {
    }
}
