// Stand-in for NGUI's Localization: texts by key from the language's text resource ("key = value" lines); a key without text stands for itself.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string> mDictionary;
	static string mLanguage;

	static void Load(string language)
	{
		mLanguage = language;
		mDictionary = new Dictionary<string, string>();
		TextAsset asset = Resources.Load(language, typeof(TextAsset)) as TextAsset;
		if (asset == null) return;
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (line.Length == 0 || line.StartsWith("//") || eq < 0) continue;
			mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	public static string Get(string key)
	{
		if (mLanguage == null) Load(PlayerPrefs.GetString("Language", "English"));
		return key != null && mDictionary.TryGetValue(key, out string val) ? val : key;
	}

	public static string Localize(string key) { return Get(key); }
}
