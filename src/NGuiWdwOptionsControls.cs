/*
 * Binds the controls options window to the mouse preferences. Awake looks up the widgets and
 * registers this object for button clicks. OnEnable loads the stored values into the widgets.
 * Mouse sensitivity is written to GamePrefs as soon as the slider moves, but invert mouse is only
 * written when OK is pressed. The controls button switches to the custom input window instead.
 */
using UnityEngine;

public class NGuiWdwOptionsControls : MonoBehaviour, INGuiButtonOnClick
{
	private GUIWindowManager windowManager;
	private Transform btnClose;
	private Transform buttonControls;

	private UISlider sldMouseSensitivity;
	private UILabel lblMouseSensitivityValue;
	private UICheckbox cbxInvertMouse;

	protected void Awake()
	{
		windowManager = (GUIWindowManager)FindObjectOfType(typeof(GUIWindowManager));

		Transform transform = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.OptionsControls);
		btnClose = transform.Find("btnOk").transform;
		if (btnClose != null)
		{
			btnClose.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}

		buttonControls = transform.Find("btnControls").transform;
		if (buttonControls != null)
		{
			buttonControls.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		}

		lblMouseSensitivityValue = transform.Find("lblMouseSensitivityValue").GetComponent<UILabel>();
		sldMouseSensitivity = transform.Find("sldMouseSensitivity").GetComponent<UISlider>();
		// Gives the slider 11 steps, which the 11f factors in OnEnable and in the change handler
		// work with.
		sldMouseSensitivity.numberOfSteps = 11;
		cbxInvertMouse = transform.Find("cbxInvertMouse").GetComponent<UICheckbox>();
	}

	protected void OnEnable()
	{
		cbxInvertMouse.isChecked = GamePrefs.GetBool(EnumGamePrefs.OptionsInvertMouse);

		// A stored sensitivity of 5 becomes a slider value of 5 / 11, about 0.4545.
		float v = GamePrefs.GetInt(EnumGamePrefs.OptionsMouseSensitivity) / 11f;
		sldMouseSensitivity.sliderValue = v;
	}

	protected void OnSliderMouseSensitivityChange(float _v)
	{
		// Adding 0.5 rounds to the nearest step: a slider value of 0.5 gives 5.5 + 0.5 = 6.
		int num = (int)(_v * 11f + 0.5f);
		GamePrefs.Set(EnumGamePrefs.OptionsMouseSensitivity, num);

		// The label reads the value back from GamePrefs, so it has to run after the Set above.
		updateMouseSensitivityLabel();
	}

	private void updateMouseSensitivityLabel()
	{
		lblMouseSensitivityValue.text = (string.Empty + GamePrefs.GetInt(EnumGamePrefs.OptionsMouseSensitivity));
	}

	private void saveValues()
	{
		GamePrefs.Set(EnumGamePrefs.OptionsInvertMouse, cbxInvertMouse.isChecked);
	}

	#region INGuiButtonOnClick implementation

	/// <summary>
	/// The OK button saves and returns to the options menu. The controls button leaves without
	/// saving invert mouse.
	/// </summary>
	public void NGuiButtonOnClick(Transform _t)
	{
		if (_t == btnClose)
		{
			saveValues();
			windowManager.Close(EnumNGUIWindow.OptionsControls.ToString());
			windowManager.Open(EnumNGUIWindow.OptionsSelect.ToString(), true);
		}
		if (_t == buttonControls)
		{
			windowManager.Close(EnumNGUIWindow.OptionsControls.ToString());
			windowManager.Open(DefaultWindow.WindowName, true);
		}
	}

	#endregion
}
