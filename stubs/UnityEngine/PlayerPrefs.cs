// Stand-in for the engine's PlayerPrefs: int/float/string values by key, kept in a file (UNITY_PLAYERPREFS, else playerprefs.txt in the data folder), loaded lazily.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static Dictionary<string, object> values;
		static string loadedFrom;

		/// <summary>
		/// Values here live in a tab-separated text file, which is read on first use and read again
		/// whenever FilePath changes. Unity keeps PlayerPrefs in platform storage instead, such as
		/// the registry on Windows or a plist on macOS.
		/// </summary>
		public static string FilePath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
				return string.IsNullOrEmpty(env) ? Path.Combine(Application.dataPath, "playerprefs.txt") : env;
			}
		}

		public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { lock (gate) return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue) { lock (gate) return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { lock (gate) Values[key] = value; }

		// One line per key: type letter, key and value separated by tabs (tab, newline and backslash escaped).
		public static void Save()
		{
			lock (gate)
			{
				if (values == null) return;
				var sb = new StringBuilder();
				foreach (KeyValuePair<string, object> kv in values)
				{
					string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
					string text = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
					sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(text)).Append('\n');
				}
				string dir = Path.GetDirectoryName(Path.GetFullPath(loadedFrom));
				Directory.CreateDirectory(dir);
				File.WriteAllText(loadedFrom, sb.ToString());
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (values != null && path == loadedFrom) return values;
				values = new Dictionary<string, object>();
				loadedFrom = path;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 3) continue;
						string key = Unescape(parts[1]), text = Unescape(parts[2]);
						if (parts[0] == "i" && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) values[key] = i;
						else if (parts[0] == "f" && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) values[key] = f;
						else if (parts[0] == "s") values[key] = text;
					}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
