/*
 * Links an NGUI text input to one game preference. Submitting the input sends OnClick to btnStart.
 * Each input event stores the text under the preference named by gamePrefEnumStr, except
 * PlayerPassword.
 */
using UnityEngine;

public class NGuiEdtGamePref : MonoBehaviour
{
	public Transform btnStart;
	public string gamePrefEnumStr;

	protected void Start()
	{
		GetComponent<UIInput>().onSubmit += delegate(string _text)
		{
			if (btnStart)
			{
				btnStart.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		};
	}

	protected void OnInput(string input)
	{
		if (gamePrefEnumStr == null || gamePrefEnumStr.Length == 0)
		{
			return;
		}
		string text = GetComponent<UIInput>().text;
		EnumGamePrefs _pref = (EnumGamePrefs)(int)System.Enum.Parse(typeof(EnumGamePrefs), gamePrefEnumStr);
		if (_pref != EnumGamePrefs.PlayerPassword)
		{
			GamePrefs.Set(_pref, text);
		}
	}
}
