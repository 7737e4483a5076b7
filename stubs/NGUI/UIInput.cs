// Stand-in for NGUI's UIInput: an editable text field. Insert(text) types as the player would (OnInput to its object after the text changed); Submit() is Enter (onSubmit, then OnSubmit to the receiver).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);

	public UILabel label;
	public int maxChars;
	public bool isPassword;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars); UpdateLabel(); }
	}

	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set { if (value) UICamera.selectedObject = gameObject; else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null; }
	}

	// Typed characters: '\b' deletes the last one, '\n' or '\r' submits; others are appended up to maxChars.
	public void Insert(string input)
	{
		string before = mText;
		bool submit = false;
		foreach (char c in input)
		{
			if (c == '\b') { if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1); }
			else if (c == '\n' || c == '\r') { submit = true; break; }
			else if (c >= ' ' && (maxChars <= 0 || mText.Length < maxChars)) mText += c;
		}
		UpdateLabel();
		if (mText != before) SendMessage("OnInput", input, SendMessageOptions.DontRequireReceiver);
		if (submit) Submit();
	}

	public void Submit()
	{
		if (onSubmit != null) onSubmit(mText);
		if (eventReceiver == null) eventReceiver = gameObject;
		eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		selected = false;
	}

	void UpdateLabel()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label != null) label.text = isPassword ? new string('*', mText.Length) : mText;
	}
}
