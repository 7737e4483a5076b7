/*
 * Binds the graphics options window to display and rendering preferences. Awake finds the widgets
 * and gathers the screen resolutions wider than 800. It also fills the anti-aliasing and shadow
 * lists from fixed label arrays. OnEnable maps the stored preferences back onto the widgets and
 * rebuilds the resolution list. The view distance and FOV sliders write GamePrefs as soon as they
 * move. Resolution, fullscreen, anti-aliasing, shadows and the effect checkboxes are only written
 * by saveValues when OK is pressed. Because saved values are the array indexes of these labels,
 * reordering the arrays changes the meaning of stored preferences.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NGuiWdwOptionsGraphics : MonoBehaviour, INGuiButtonOnClick
{
    private GUIWindowManager windowManager;
    private Transform btnClose;

    private UILabel lblViewDistanceValue;
    private UISlider sldChunkViewDistance;
    private UILabel lblFOVValue;
    private UISlider sldFOV;
    private UIPopupList ddlResolutions;
    private UIPopupList ddlAntiAliasing;
    private UIPopupList ddlShadows;
    private UICheckbox cbxFullscreen;
    private UICheckbox cbxEnableImageEffects;
    private UICheckbox cbxReflectiveWater;
    private UICheckbox cbxDeferredLighting;


    /// <summary>
    /// The position in this array is the value stored as OptionsAA.
    /// </summary>
    private string[] aaOptions = new string[] { "Off", "2x", "4x", "8x" };
    /// <summary>
    /// The position in this array is the value stored as OptionsShadowDistance.
    /// </summary>
    private string[] shadowOptions = new string[] { "No Shadows", "Low", "Middle", "High", "Ultra" };

    /// <summary>
    /// Holds the screen resolutions wider than 800 pixels. It is filled once in Awake.
    /// </summary>
    private Resolution[] resolutions;

    protected void Awake()
    {
        windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));

        Transform transform = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.OptionsGraphics);

        btnClose = transform.Find("btnOk").transform;
        if (btnClose != null)
        {
            btnClose.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }

        lblViewDistanceValue = transform.Find("lblViewDistance").GetComponent<UILabel>();
        sldChunkViewDistance = transform.Find("sldChunkViewDistance").GetComponent<UISlider>();
        // The step counts match the view distance ranges of 5 to 12 (32-bit) and 5 to 15, used in
        // OnEnable and OnSliderViewDistanceChange.
        if (GameConstants.Is32Bit)
        {
            sldChunkViewDistance.numberOfSteps = 8;
        }
        else
        {
            sldChunkViewDistance.numberOfSteps = 11;
        }

        lblFOVValue = transform.Find("lblFOVValue").GetComponent<UILabel>();
        sldFOV = transform.Find("sldFOV").GetComponent<UISlider>();

        ddlResolutions = transform.Find("popResolution").GetComponent<UIPopupList>();
        ddlAntiAliasing = transform.Find("popAA").GetComponent<UIPopupList>();
        ddlShadows = transform.Find("popShadows").GetComponent<UIPopupList>();
        cbxFullscreen = transform.Find("cbxFullscreen").GetComponent<UICheckbox>();
        cbxEnableImageEffects = transform.Find("cbxEnableImageEffects").GetComponent<UICheckbox>();
        cbxReflectiveWater = transform.Find("cbxReflectiveWater").GetComponent<UICheckbox>();
        cbxDeferredLighting = transform.Find("cbxDeferredLighting").GetComponent<UICheckbox>();

        List<Resolution> possibleResolutions = new List<Resolution>();
        Resolution[] allResolutions = Screen.resolutions;
        foreach (Resolution res in allResolutions)
        {
            if (res.width > 800)
                possibleResolutions.Add(res);
        }
        resolutions = possibleResolutions.ToArray();

        ddlAntiAliasing.items.Clear();
        foreach (string o in aaOptions)
        {
            ddlAntiAliasing.items.Add(o);
        }
        ddlShadows.items.Clear();
        foreach (string o in shadowOptions)
        {
            ddlShadows.items.Add(o);
        }
    }

    protected void OnEnable()
    {
        if (GameConstants.Is32Bit)
        {
            // Maps the stored view distance onto a slider value from 0 to 1. For example, a stored
            // 12 on 32-bit gives (12 - 5) / 7 = 1.
            this.sldChunkViewDistance.sliderValue = ((float)GamePrefs.GetInt(EnumGamePrefs.OptionsChunksViewDim) - 5f) / 7f;
        }
        else
        {
            this.sldChunkViewDistance.sliderValue = ((float)GamePrefs.GetInt(EnumGamePrefs.OptionsChunksViewDim) - 5f) / 10f;
        }
        // Maps the stored FOV linearly between GameConstants.ShortDistance (slider 0) and
        // GameConstants.LongDistance (slider 1).
        this.sldFOV.sliderValue = ((float)GamePrefs.GetInt(EnumGamePrefs.OptionsFieldOfView) - (float)GameConstants.ShortDistance) / (GameConstants.LongDistance - GameConstants.ShortDistance);

        // The list is rebuilt on each enable. It keeps only the resolutions at least as large as
        // GameConstants.DefaultResolution in both width and height.
        ddlResolutions.items.Clear();
        for (int i = 0; i < resolutions.Length; i++)
        {
            Resolution r = resolutions[i];
            if (r.width >= GameConstants.DefaultResolution.x && r.height >= GameConstants.DefaultResolution.y)
                ddlResolutions.items.Add(r.width + " x " + r.height);
        }
        // Builds the same "width x height" text used for the list entries. It takes the width and
        // height from PlayerPrefs when they are present, and otherwise from DefaultResolution.
        var curRes = (PlayerPrefs.HasKey("Screenmanager Resolution Width") ? PlayerPrefs.GetInt("Screenmanager Resolution Width") : GameConstants.DefaultResolution.x) + " x " + (PlayerPrefs.HasKey("Screenmanager Resolution Height") ? PlayerPrefs.GetInt("Screenmanager Resolution Height") : GameConstants.DefaultResolution.y);
        ddlResolutions.selection = curRes;
        cbxFullscreen.isChecked = PlayerPrefs.HasKey("Screenmanager Is Fullscreen mode") ? (PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode") != 0) : false;

        // An index outside the array falls back to entry 0, "Off". The shadow line below does the
        // same with "No Shadows".
        ddlAntiAliasing.selection = aaOptions[GamePrefs.GetInt(EnumGamePrefs.OptionsAA) >= 0 && GamePrefs.GetInt(EnumGamePrefs.OptionsAA) < aaOptions.Length ? GamePrefs.GetInt(EnumGamePrefs.OptionsAA) : 0];
        ddlShadows.selection = shadowOptions[GamePrefs.GetInt(EnumGamePrefs.OptionsShadowDistance) >= 0 && GamePrefs.GetInt(EnumGamePrefs.OptionsShadowDistance) < shadowOptions.Length ? GamePrefs.GetInt(EnumGamePrefs.OptionsShadowDistance) : 0];
        cbxEnableImageEffects.isChecked = GamePrefs.GetBool(EnumGamePrefs.OptionsImageEffects);
        cbxReflectiveWater.isChecked = GamePrefs.GetBool(EnumGamePrefs.OptionsReflectiveWater);
        cbxDeferredLighting.isChecked = GamePrefs.GetBool(EnumGamePrefs.OptionsDeferredLighting);
    }

    protected void OnSliderViewDistanceChange(float _v)
    {
        int num = 0;
        if (GameConstants.Is32Bit)
        {
            // Rounds the slider value to the nearest whole step and then adds the minimum of 5.
            // For example, 0.5 on 64-bit gives 0.5 * 10 + 0.5 + 5 = 10.5, which truncates to 10.
            num = (int)(_v * 7f + 0.5f + 5f);
        }
        else
        {
            num = (int)(_v * 10f + 0.5f + 5f);
        }
        lblViewDistanceValue.text = (string.Empty + num);
        GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, num);
    }

    protected void OnSliderFOVChange(float _v)
    {
        // The cast truncates rather than rounds, so values between steps fall to the lower whole
        // number.
        int num = GameConstants.ShortDistance + (int)(_v * ((float)GameConstants.LongDistance - (float)GameConstants.ShortDistance));
        lblFOVValue.text = (string.Empty + num);
        GamePrefs.Set(EnumGamePrefs.OptionsFieldOfView, num);
    }

    private void saveValues()
    {
        // Parses the selected "1920 x 1080" text by splitting it at 'x' into "1920 " and " 1080".
        // Trim then removes the spaces before int.Parse.
        if (!ddlResolutions.selection.IsEmpty())
        {
            string[] s = ddlResolutions.selection.Split('x');
            int w = int.Parse(s[0].Trim());
            int h = int.Parse(s[1].Trim());
            PlayerPrefs.SetInt("Screenmanager Resolution Width", w);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", h);
            // The display is changed, and the windows recentered for the new size, only when
            // width, height or fullscreen differ from the current state.
            if (Screen.currentResolution.width != w || Screen.currentResolution.height != h || Screen.fullScreen != cbxFullscreen.isChecked)
            {
                Screen.SetResolution(w, h, cbxFullscreen.isChecked);
                windowManager.RecenterAllWindows(w, h);
            }
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", cbxFullscreen.isChecked ? 1 : 0);
        }

        // Turns the selected label back into its array index. If no label matches, the stored
        // value stays unchanged.
        for (int i = 0; i < aaOptions.Length; i++)
        {
            if (aaOptions[i].Equals(ddlAntiAliasing.selection))
            {
                GamePrefs.Set(EnumGamePrefs.OptionsAA, i);
                break;
            }
        }

        for (int i = 0; i < shadowOptions.Length; i++)
        {
            if (shadowOptions[i].Equals(ddlShadows.selection))
            {
                GamePrefs.Set(EnumGamePrefs.OptionsShadowDistance, i);
                break;
            }
        }

        GamePrefs.Set(EnumGamePrefs.OptionsImageEffects, cbxEnableImageEffects.isChecked);
        GamePrefs.Set(EnumGamePrefs.OptionsReflectiveWater, cbxReflectiveWater.isChecked);
        GamePrefs.Set(EnumGamePrefs.OptionsDeferredLighting, cbxDeferredLighting.isChecked);
    }

    #region INGuiButtonOnClick implementation

    /// <summary>
    /// Only the OK button is handled. It saves the values, closes this window and reopens the
    /// options menu.
    /// </summary>
    public void NGuiButtonOnClick(Transform _t)
    {
        if (_t == btnClose)
        {
            saveValues();
            windowManager.Close(EnumNGUIWindow.OptionsGraphics.ToString());
            windowManager.Open(EnumNGUIWindow.OptionsSelect.ToString(), true);
        }
    }

    #endregion
}
