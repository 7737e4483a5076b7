/*
 * Lets the player pick one of four character skins with checkboxes and stores the choice as a
 * model name plus a texture path. OnEnable checks the box that matches the stored model and
 * texture. saveValues turns the checked box back into the two preferences, and the OK button calls
 * it before it closes the window and returns to the options menu.
 */
using System;
using UnityEngine;

public class NGuiWdwOptionsPlayer : MonoBehaviour, INGuiButtonOnClick
{
    private GUIWindowManager windowManager;
    private Transform btnClose;

    private UICheckbox cbxMaleSkin1;
    private UICheckbox cbxMaleSkin2;
    private UICheckbox cbxFemaleSkin1;
    private UICheckbox cbxFemaleSkin2;

    protected void Awake()
    {
        windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));

        Transform transform = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.OptionsPlayer);

        btnClose = transform.Find("btnOk").transform;
        if (btnClose != null)
        {
            btnClose.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }

        cbxMaleSkin1 = transform.Find("cbxMaleSkin1").GetComponent<UICheckbox>();
        cbxMaleSkin2 = transform.Find("cbxMaleSkin2").GetComponent<UICheckbox>();
        cbxFemaleSkin1 = transform.Find("cbxFemaleSkin1").GetComponent<UICheckbox>();
        cbxFemaleSkin2 = transform.Find("cbxFemaleSkin2").GetComponent<UICheckbox>();
    }

    protected void OnEnable()
    {
        // Any model other than "playerMale" is treated as female here.
        if (GamePrefs.GetString(EnumGamePrefs.OptionsPlayerModel).Equals("playerMale"))
        {
            // Only an exact match of the first male texture checks skin 1. Any other texture
            // selects skin 2.
            if (GamePrefs.GetString(EnumGamePrefs.OptionsPlayerModelTexture).Equals("Player/Male/player_male"))
                cbxMaleSkin1.isChecked = true;
            else
                cbxMaleSkin2.isChecked = true;
        }
        else
        {
            if (GamePrefs.GetString(EnumGamePrefs.OptionsPlayerModelTexture).Equals("Player/Female/Player_female"))
                cbxFemaleSkin1.isChecked = true;
            else
                cbxFemaleSkin2.isChecked = true;
        }
    }

    private void saveValues()
    {
        // Either male box gives the male model. If no male box is checked, the female branch runs.
        if (cbxMaleSkin1.isChecked || cbxMaleSkin2.isChecked)
        {
            GamePrefs.Set(EnumGamePrefs.OptionsPlayerModel, "playerMale");
            GamePrefs.Set(EnumGamePrefs.OptionsPlayerModelTexture, cbxMaleSkin1.isChecked ? "Player/Male/player_male" : "Player/Male/player_male2");
        }
        else
        {
            GamePrefs.Set(EnumGamePrefs.OptionsPlayerModel, "playerFemale");
            // When neither female box is checked, including when no box at all is checked, the
            // second female texture is saved.
            GamePrefs.Set(EnumGamePrefs.OptionsPlayerModelTexture, cbxFemaleSkin1.isChecked ? "Player/Female/Player_female" : "Player/Female/Player_female_2");
        }
    }

    #region INGuiButtonOnClick implementation

    /// <summary>
    /// Only the OK button is handled. The skin is saved before the window closes and the options
    /// menu reopens.
    /// </summary>
    public void NGuiButtonOnClick(Transform _t)
    {
        if (_t == btnClose)
        {
            saveValues();
            windowManager.Close(EnumNGUIWindow.OptionsPlayer.ToString());
            windowManager.Open(EnumNGUIWindow.OptionsSelect.ToString(), true);
        }
    }

    #endregion
}
