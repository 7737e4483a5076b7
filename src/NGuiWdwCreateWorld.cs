/*
 * Drives the create-world dialog: Awake locates its child controls and makes this object the click
 * handler for the start and back buttons, OnOpen subscribes to game preference changes, and
 * OnClose unsubscribes and stores the chosen world name. UpdateButtons shows the create button
 * only for a valid choice: either a selected list entry, or an unused world name with a size above
 * 5. Checkbox changes, list selection and preference changes all route back to UpdateButtons.
 * Pressing create may generate a flat world, then switches to creative mode and starts a server,
 * and reports any failure through the main menu window.
 */
using System;
using System.IO;
using UnityEngine;


public class NGuiWdwCreateWorld : MonoBehaviour, INGuiButtonOnClick, IGamePrefsChangedListener
{
	private GUIWindowManager windowManager;
	private Transform btnCreate;
	private Transform btnBack;
	private NGuiListWorlds lstWorlds;
	private UIInput edtWorldName;
	private UIInput edtWorldSize;
	private UICheckbox cbxSelectWorld;
	private UICheckbox cbxCreateEmpty;
    private Transform lblNoCreateWorld;
    private Transform lblName;
    private Transform lblSize;
    /// <summary>
    /// True until the first OnOpen; OnEnable skips Refresh while it is set, so the first refresh
    /// happens in OnOpen instead.
    /// </summary>
    private bool bFirstTime = true;


    protected void Awake()
	{
        windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));
		Transform wdw = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.CreateWorld);
        btnCreate = wdw.Find ("btnStart");
        // Without a btnStart child, btnCreate stays null and no click handler is attached.
        if (btnCreate)
			btnCreate.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;

        btnBack = wdw.Find ("btnBack");
        if (btnBack)
			btnBack.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;

		cbxSelectWorld = wdw.Find ("RadioButtonRoot/cbxSelectWorld").GetComponent<UICheckbox>();
        // Select-world mode is the starting state, so UpdateButtons first judges the list
        // selection.
        cbxSelectWorld.isChecked = true;
		cbxCreateEmpty = wdw.Find ("RadioButtonRoot/cbxCreateEmpty").GetComponent<UICheckbox>();

        lstWorlds = wdw.Find("lstWorlds").GetComponent<NGuiListWorlds>();
        edtWorldName = wdw.Find ("edtLevelName").GetComponent<UIInput>();
        edtWorldSize = wdw.Find ("edtLevelDim").GetComponent<UIInput>();

        lblNoCreateWorld = wdw.Find ("lblNoCreateWorld");
        lblName = wdw.Find ("lblName");
        lblSize = wdw.Find ("lblSize");
	}

    protected void OnEnable()
    {
        // With availableLevel false, only the no-create-world label is shown and every other
        // control, including the create button, is hidden.
        bool availableLevel = false;
        lblNoCreateWorld.gameObject.SetActive (!availableLevel);
        lblName.gameObject.SetActive(availableLevel);
        lblSize.gameObject.SetActive(availableLevel);
        btnCreate.gameObject.SetActive(availableLevel);
        cbxSelectWorld.gameObject.SetActive(availableLevel);
        cbxCreateEmpty.gameObject.SetActive(availableLevel);
        lstWorlds.gameObject.SetActive(availableLevel);
        edtWorldName.gameObject.SetActive(availableLevel);
        edtWorldSize.gameObject.SetActive(availableLevel);

        if (!bFirstTime)
            Refresh();
    }

    private void Refresh()
    {
    }

    protected void OnOpen()
	{
		GamePrefs.AddChangeListener(this);
        if (bFirstTime)
        {
            bFirstTime = false;
            Refresh();
        }

        // Sets the create button's visibility from the current selection, independently of what
        // OnEnable set.
        UpdateButtons();
	}
    protected void OnClose()
	{
		// The listener is removed before GameWorld is set below, so this window is no longer
		// registered as a listener when that preference changes.
		GamePrefs.RemoveChangeListener(this);
        // In create-empty mode the world name comes from the name field, otherwise from the
        // selected list entry; both are trimmed.
        if (cbxCreateEmpty.isChecked)
            GamePrefs.Set(EnumGamePrefs.GameWorld, edtWorldName.text.Trim());
        else
            GamePrefs.Set(EnumGamePrefs.GameWorld, lstWorlds.SelectedListEntry.Trim());
	}

	public void NGuiButtonOnClick (Transform _t)
	{
        // Create only acts while its button is active, which UpdateButtons allows only for a valid
        // choice.
        if (btnCreate.gameObject.activeSelf && _t == btnCreate)
        {
            windowManager.Close (EnumNGUIWindow.CreateWorld.ToString());
            // The flat world is built from the CreateLevelName and CreateLevelDim preferences
            // rather than from the text fields, with the size read by int.Parse.
            if (cbxCreateEmpty.isChecked)
                WorldUtils.GenerateFlatWorld(GamePrefs.GetString (EnumGamePrefs.CreateLevelName), int.Parse (GamePrefs.GetString (EnumGamePrefs.CreateLevelDim)));
            GamePrefs.Set (EnumGamePrefs.GameMode, typeof(GameModeCreative).Name);
            // Allows up to 32 connections on the configured port; NAT is requested only when the
            // machine has no public address, NAT is not disabled and the server is public.
            NetworkConnectionError error = Network.InitializeServer (32, GamePrefs.GetInt(EnumGamePrefs.ServerPort),
				!Network.HavePublicAddress() && !GamePrefs.GetBool(EnumGamePrefs.DisableNAT) && GamePrefs.GetBool(EnumGamePrefs.ServerIsPublic));
			if (error == NetworkConnectionError.NoError)
                return;

			// On any result other than NoError, the main menu window is reused to show the error
			// text.
			MainMenuWindow windowEscapeMenu = (MainMenuWindow)windowManager.GetWindow (MainMenuWindow.ID);
			windowEscapeMenu.str = "Error initialising server: ";
			windowEscapeMenu.info = String.Empty + error;
			windowManager.Open (windowEscapeMenu, false);
        }

		if (_t == btnBack)
        {
            windowManager.Close (EnumNGUIWindow.CreateWorld.ToString());
            windowManager.Open (EnumNGUIWindow.TitleMenu.ToString(), true);
            return;
        }
	}

	public void OnListSelected ()
	{
        // Picking a list entry switches to select-world mode before the button state is
        // re-evaluated.
        cbxSelectWorld.isChecked = true;
        UpdateButtons();
	}

    #region IGamePrefsChangedListener implementation

    public void OnGamePrefChanged(EnumGamePrefs _gamePrefEnum)
    {
        // Only a GameWorld, CreateLevelName or CreateLevelDim change switches the dialog to create-empty mode.
        if (_gamePrefEnum == EnumGamePrefs.GameWorld || _gamePrefEnum == EnumGamePrefs.CreateLevelName || _gamePrefEnum == EnumGamePrefs.CreateLevelDim)
        {
            if (!cbxCreateEmpty.isChecked)
                cbxCreateEmpty.isChecked = true;
            UpdateButtons();
        }
    }

    #endregion

    protected void OnCbxChanged (bool _value)
	{
        UpdateButtons();
	}

    void UpdateButtons ()
    {
        bool newLevel = true;
        if (cbxSelectWorld.isChecked)
            newLevel = (lstWorlds.SelectedListIndex >= 0);
        else
        {
            int iSize = 0;
            // A name of Foo with no Foo folder under Data/Worlds and a size of 5 keeps the button
            // hidden, while a size of 6 shows it; an empty name or a non-numeric size also hides
            // it.
            newLevel = (edtWorldName.text.Length > 0 && !Directory.Exists(GameUtils.GetGamePath("Data/Worlds") + "/" + edtWorldName.text)
                && int.TryParse(edtWorldSize.text, out iSize) && iSize > 5);
        }
        btnCreate.gameObject.SetActive(newLevel);

    }
}
