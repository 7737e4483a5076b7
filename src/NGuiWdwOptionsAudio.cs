/*
 * Connects an audio options window's three volume sliders and their percentage labels to stored
 * game preferences, and sends its OK button back to the options menu. Awake finds the child
 * controls by name and registers this object as the button's click handler. OnEnable fills the
 * labels and sliders from preferences each time the window is shown. Each of the three change
 * methods stores the float it receives, then redraws all labels from preferences.
 */
using System;
using UnityEngine;

public class NGuiWdwOptionsAudio : MonoBehaviour, INGuiButtonOnClick
{
	public NGuiWdwOptionsAudio()
	{
	}

	protected void Awake()
	{
		this.mWindowManager = (GUIWindowManager)UnityEngine.Object.FindObjectOfType(typeof(GUIWindowManager));
		Transform window = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.OptionsAudio);
		this.mApplyAndExitButton = window.Find("btnOk").transform;
		if (this.mApplyAndExitButton != null)
		{
			this.mApplyAndExitButton.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}
		this.lblOveralAmountLabel = window.Find("lblOveralValue").GetComponent<UILabel>();
		this.lblAmbienceValueLabel = window.Find("lblAmbienceValue").GetComponent<UILabel>();
		this.lblMusicValueLabel = window.Find("lblMusicValue").GetComponent<UILabel>();
		this.sldOveralAmount = window.Find("sldOverallVol").GetComponent<UISlider>();
		// A step count of zero keeps the NGUI slider continuous instead of snapping it to fixed
		// positions.
		this.sldOveralAmount.numberOfSteps = 0;
		this.sldAmbienceAmount = window.Find("sldAmbienceVol").GetComponent<UISlider>();
		this.sldAmbienceAmount.numberOfSteps = 0;
		this.sldMusicAmount = window.Find("sldMusicVol").GetComponent<UISlider>();
		this.sldMusicAmount.numberOfSteps = 0;
	}

	protected void OnEnable()
	{
		// Labels are drawn from preferences, not from the sliders, so they are already correct
		// before the slider values below are assigned.
		this.updateLabels();
		this.sldOveralAmount.sliderValue = GamePrefs.GetFloat(EnumGamePrefs.OptionsOverallAudioVolumeLevel);
		this.sldAmbienceAmount.sliderValue = GamePrefs.GetFloat(EnumGamePrefs.OptionsAmbientVolumeLevel);
		this.sldMusicAmount.sliderValue = GamePrefs.GetFloat(EnumGamePrefs.OptionsMusicVolumeLevel);
	}

	protected void OnSliderAmbientAudioChange(float _v)
	{
		GamePrefs.Set(EnumGamePrefs.OptionsAmbientVolumeLevel, _v);
		this.updateLabels();
	}

	protected void OnSliderMusicAudioChange(float _v)
	{
		GamePrefs.Set(EnumGamePrefs.OptionsMusicVolumeLevel, _v);
		this.updateLabels();
	}

	protected void OnSliderOverallAudioChange(float _v)
	{
		GamePrefs.Set(EnumGamePrefs.OptionsOverallAudioVolumeLevel, _v);
		this.updateLabels();
		// Values above 1 are capped for the listener only, so a stored 1.2 plays at volume 1 while
		// the label shows 120%.
		AudioListener.volume = Math.Min(GamePrefs.GetFloat(EnumGamePrefs.OptionsOverallAudioVolumeLevel), 1f);
	}

	private void updateLabels()
	{
		// The cast truncates rather than rounds, so 0.756 is shown as 75%.
		this.lblAmbienceValueLabel.text = string.Format("{0}%", (int)(GamePrefs.GetFloat(EnumGamePrefs.OptionsAmbientVolumeLevel) * 100f));
		this.lblOveralAmountLabel.text = string.Format("{0}%", (int)(GamePrefs.GetFloat(EnumGamePrefs.OptionsOverallAudioVolumeLevel) * 100f));
		this.lblMusicValueLabel.text = string.Format("{0}%", (int)(GamePrefs.GetFloat(EnumGamePrefs.OptionsMusicVolumeLevel) * 100f));
	}

	private void ExitAndApplyOptionsWindow()
	{
	}

	public void NGuiButtonOnClick(Transform _t)
	{
		// Any other transform passed in is ignored.
		if (_t == this.mApplyAndExitButton)
		{
			this.ExitAndApplyOptionsWindow();

					this.mWindowManager.Close(EnumNGUIWindow.OptionsAudio.ToString());

					this.mWindowManager.Open(EnumNGUIWindow.OptionsSelect.ToString(), true);
		}
	}

	private GUIWindowManager mWindowManager;

	private Transform mApplyAndExitButton;

	private UISlider sldOveralAmount;

	private UISlider sldAmbienceAmount;

	private UISlider sldMusicAmount;

	private UILabel lblOveralAmountLabel;

	private UILabel lblAmbienceValueLabel;

	private UILabel lblMusicValueLabel;
}
