/*
 * Lets the title-menu window's buttons swap that window for the one matching the clicked button,
 * or quit the application. Awake looks up the GUIWindowManager and the title-menu window. It then
 * finds each child button by name and registers this component as that button's click delegate.
 * NGuiButtonOnClick later compares the clicked Transform against those stored references.
 */
using UnityEngine;

public class NGuiWdwTitleMenu : MonoBehaviour, INGuiButtonOnClick
{
	/// <summary>
	/// Looked up once in Awake. Every click except Exit uses it to close the title menu and open
	/// the next window by its enum name.
	/// </summary>
	private GUIWindowManager windowManager;
	private Transform btnNewGame;				// New Game
	private Transform btnContinueGame;			// Continue Game
	private Transform btnConnectToServer;		// Connect To Server
	private Transform btnCreateWorld;			// Create World
	private Transform btnExit;					// Exit
	private Transform btnCredits;				// Credits
	private Transform btnOptions;				// Options

	protected void Awake()
	{
		windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));

		Transform t = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.TitleMenu);

		// Each button is found by child name under the title-menu window. Its click handler is
		// pointed back at this component, so clicks on it reach NGuiButtonOnClick.
		btnNewGame = t.Find("btnNewGame").transform;
		if (btnNewGame != null) {
			btnNewGame.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}

		btnContinueGame = t.Find("btnContinueGame").transform;
		if (btnContinueGame != null) {
			btnContinueGame.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}

		btnConnectToServer = t.Find("btnConnectToServer").transform;
		if (btnConnectToServer != null) {
			btnConnectToServer.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}

		btnCreateWorld = t.Find("btnCreateWorld").transform;
		if (btnCreateWorld != null) {
			btnCreateWorld.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}

		btnExit = t.Find("btnExit").transform;
		if (btnExit != null) {
			btnExit.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}

		btnCredits = t.Find("btnCredits").transform;
		if (btnCredits != null) {
			btnCredits.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}

		btnOptions = t.Find("btnOptions").transform;
		if (btnOptions != null) {
			btnOptions.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}
	}
	
	/// <summary>
	/// Matches by reference against the buttons stored in Awake, so a Transform that matches none
	/// of them does nothing. Each menu button closes the title menu before opening its target
	/// window, passing true to Open.
	/// </summary>
	public void NGuiButtonOnClick(Transform _t)
	{
		if (_t == btnNewGame) {
			windowManager.Close(EnumNGUIWindow.TitleMenu.ToString());
			windowManager.Open(EnumNGUIWindow.NewGame.ToString(), true);
		} else if (_t == btnContinueGame) {
			windowManager.Close(EnumNGUIWindow.TitleMenu.ToString());
			windowManager.Open(EnumNGUIWindow.ContinueGame.ToString(), true);
		} else if (_t == btnConnectToServer) {
			windowManager.Close(EnumNGUIWindow.TitleMenu.ToString());
			windowManager.Open(EnumNGUIWindow.ConnectToServer.ToString(), true);
		} else if (_t == btnCreateWorld) {
			windowManager.Close(EnumNGUIWindow.TitleMenu.ToString());
			windowManager.Open(EnumNGUIWindow.CreateWorld.ToString(), true);
		} else if (_t == btnCredits) {
			windowManager.Close(EnumNGUIWindow.TitleMenu.ToString());
			windowManager.Open(EnumNGUIWindow.Credits.ToString(), true);
		} else if (_t == btnOptions) {
			windowManager.Close(EnumNGUIWindow.TitleMenu.ToString());
			windowManager.Open(EnumNGUIWindow.OptionsSelect.ToString(), true);
		} else if (_t == btnExit) {
			Application.Quit();
		}
	}
}
