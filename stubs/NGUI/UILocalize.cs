// Stand-in for NGUI's UILocalize: on enable, replaces its label's text (or sprite name) with the localized text of its key; the key defaults to the label's text.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	protected void OnEnable() { Localize(); }

	public void Localize()
	{
		UILabel lbl = GetComponent<UILabel>();
		UISprite sp = GetComponent<UISprite>();
		if (string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;
		string val = string.IsNullOrEmpty(key) ? "" : Localization.Localize(key);
		if (lbl != null) lbl.text = val;
		else if (sp != null) sp.spriteName = val;
	}
}
