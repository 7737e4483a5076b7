// Stand-in for NGUI's UISlider: a value in 0..1 (snapped to numberOfSteps when above 1); a change calls onValueChange and sends functionName ("OnSliderChange") with the value to the receiver.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public static UISlider current;
	public float rawValue = 1f;
	public int numberOfSteps;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public OnValueChange onValueChange;

	public float sliderValue
	{
		get { return numberOfSteps > 1 ? Mathf.Round(rawValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : rawValue; }
		set { Set(value, false); }
	}

	protected void Start() { Set(rawValue, true); }

	void Set(float input, bool force)
	{
		float val = Mathf.Clamp01(input);
		if (val < 0.001f) val = 0f;
		float prevStep = sliderValue;
		rawValue = val;
		float nextStep = sliderValue;
		if (!force && prevStep == nextStep) return;
		current = this;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, nextStep, SendMessageOptions.DontRequireReceiver);
		if (onValueChange != null) onValueChange(nextStep);
		current = null;
	}
}
