/*
 * Holds one game server's listing fields, reads them from and writes them to a colon-separated
 * string, and keeps a password cache for each server. The passwords are stored in a single
 * GamePrefs entry, ServerPasswordCache, as key:password pairs joined by semicolons. Each read or
 * write decodes the whole entry into a dictionary, and each write encodes it back. The dictionary
 * key is GetHashCode, so the entry a server gets depends only on its IP, Port and GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameServerInfo
{
	public string GameType;

	public string GameName;

	public string GameHost;

	public string LevelName;

	public string GameMode;

	public string Version;

	public string IP;

	public int Port;

	public string CountryCode;

	public bool IsDedicated;

	public bool IsPasswordProtected;

	public int CurrentPlayers;

	public int MaxPlayers;

	public bool IsFavorite;

	public string GUID;

	public bool UseNAT;

	public string steamID = string.Empty;

	public GameServerInfo()
	{
	}

	/// <summary>
	/// Splits the string on ':' and picks a starting offset from the field count. Fewer than 15
	/// fields logs a message and leaves every field at its default. 15 or 18 fields start reading
	/// at index 1, and 16 or 17 fields start at index 0. Colons inside the name and host are
	/// expected as '^' and are turned back into ':'.
	/// </summary>
	public GameServerInfo(string serverInfoString)
	{
		string[] array = (serverInfoString == null) ? new string[0] : serverInfoString.Split(new char[]
		{
			':'
		});
		int num = 0;
		if (array.Length < 15)
		{
			Debug.Log("Broken game info: " + serverInfoString);
			return;
		}
		if (array.Length == 15 || array.Length == 18)
		{
			num = 1;
		}
		this.GameType = array[num];
		this.GameName = array[num + 1].Replace("^", ":");
		this.GameHost = array[num + 2].Replace("^", ":");
		// Above 18 fields, the offset grows after the host is read. With 19 fields, num becomes 2,
		// so LevelName comes from index 5, indexes 3 and 4 are skipped, and the last read lands on
		// index 18.
		if (array.Length > 18)
		{
			num += array.Length - 18 + 1;
		}
		this.LevelName = array[num + 3];
		this.GameMode = array[num + 4];
		this.Version = array[num + 5];
		this.IP = array[num + 6];
		// Convert.ToInt32 throws FormatException on a non-numeric port or player count, and the
		// constructor does not catch it.
		this.Port = Convert.ToInt32(array[num + 7]);
		this.CountryCode = array[num + 8];
		// Flags match only the exact text "True", which is what bool.ToString writes in ToString;
		// any other text reads as false.
		this.IsDedicated = (array[num + 9] == "True");
		this.IsPasswordProtected = (array[num + 10] == "True");
		this.CurrentPlayers = Convert.ToInt32(array[num + 11]);
		this.MaxPlayers = Convert.ToInt32(array[num + 12]);
		this.IsFavorite = (array[num + 13] == "True");
		// The GUID, NAT flag and steam ID are read only when there are 17 or more fields. With 15
		// or 16 fields, GUID stays null and steamID stays empty.
		if (array.Length > 16)
		{
			this.GUID = array[num + 14];
			this.UseNAT = (array[num + 15] == "True");
			this.steamID = array[num + 16];
		}
	}

	/// <summary>
	/// True when a non-empty password is stored under this server's hash key.
	/// </summary>
	public bool IsPasswordCached()
	{
		return this.GetPassword().Length > 0;
	}

	public void SavePassword(string password)
	{
		this.SetCacheList(password);
	}

	public string GetPassword()
	{
		Dictionary<int, string> cacheList = this.GetCacheList();
		// Servers with the same IP, Port and GUID share one cache entry.
		int hashCode = this.GetHashCode();
		if (cacheList.ContainsKey(hashCode))
		{
			return cacheList[hashCode];
		}
		return string.Empty;
	}

	/// <summary>
	/// Any exception while reading or parsing the stored entry resets it to an empty string and
	/// returns an empty dictionary, so one malformed entry discards every cached password.
	/// </summary>
	protected Dictionary<int, string> GetCacheList()
	{
		try
		{
			return this.StringToDict(GamePrefs.GetString(EnumGamePrefs.ServerPasswordCache));
		}
		catch (Exception)
		{
			Debug.Log("no setting in registry!");
			GamePrefs.Set(EnumGamePrefs.ServerPasswordCache, string.Empty);
			return new Dictionary<int, string>();
		}
	}

	/// <summary>
	/// Reads the whole cache, inserts or overwrites this server's entry, then writes the whole
	/// cache back.
	/// </summary>
	protected void SetCacheList(string password)
	{
		Dictionary<int, string> cacheList = this.GetCacheList();
		int hashCode = this.GetHashCode();
		if (cacheList.ContainsKey(hashCode))
		{
			cacheList[hashCode] = password;
		}
		else
		{
			cacheList.Add(hashCode, password);
		}
		GamePrefs.Set(EnumGamePrefs.ServerPasswordCache, this.DictToString(cacheList));
	}

	/// <summary>
	/// Keys 5 and 7 with values a and b encode as "5:a;7:b", with no trailing separator; an empty
	/// dictionary encodes as an empty string.
	/// </summary>
	protected string DictToString(Dictionary<int, string> dictionary)
	{
		bool flag = true;
		string text = string.Empty;
		foreach (int num in dictionary.Keys)
		{
			if (!flag)
			{
				text += ";";
			}
			else
			{
				flag = false;
			}
			text += num;
			text += ":";
			text += dictionary[num];
		}
		return text;
	}

	protected Dictionary<int, string> StringToDict(string input)
	{
		// An empty entry returns here; otherwise Split would yield one empty segment and
		// Convert.ToInt32 would throw on it.
		if (input.Length == 0)
		{
			return new Dictionary<int, string>();
		}
		Dictionary<int, string> dictionary = new Dictionary<int, string>();
		string[] array = input.Split(new char[]
		{
			';'
		});
		foreach (string text in array)
		{
			int key = Convert.ToInt32(text.Split(new char[]
			{
				':'
			})[0]);
			string value = text.Split(new char[]
			{
				':'
			})[1];
			// When a key appears more than once, the first pair is kept.
			if (!dictionary.ContainsKey(key))
			{
				dictionary.Add(key, value);
			}
		}
		return dictionary;
	}

	/// <summary>
	/// The cache key is built from IP, port and GUID only, so the same endpoint keeps its password
	/// even if its name or player counts change. The hash is computed here, as string.GetHashCode
	/// differs per process.
	/// </summary>
	public override int GetHashCode()
	{
		// For example, IP "1", port 2 and no GUID give "1,2,", which folds to 17203494; longer
		// strings wrap on int overflow in the default unchecked context.
		return string.Format("{0},{1},{2}", this.IP, this.Port.ToString(), this.GUID ?? string.Empty).Aggregate(17, (h, c) => h * 31 + c);
	}

	/// <summary>
	/// Writes 17 fields with no leading field, so the constructor reads the result back with offset
	/// 0. Only the name and host have their colons escaped as '^'.
	/// </summary>
	public override string ToString()
	{
		string text = string.Empty;
		text = text + this.GameType + ":";
		text = text + this.GameName.Replace(":", "^") + ":";
		text = text + this.GameHost.Replace(":", "^") + ":";
		text = text + this.LevelName + ":";
		text = text + this.GameMode + ":";
		text = text + this.Version + ":";
		text = text + this.IP + ":";
		text = text + this.Port.ToString() + ":";
		text = text + this.CountryCode + ":";
		text = text + this.IsDedicated.ToString() + ":";
		text = text + this.IsPasswordProtected.ToString() + ":";
		text = text + this.CurrentPlayers.ToString() + ":";
		text = text + this.MaxPlayers.ToString() + ":";
		text = text + this.IsFavorite.ToString() + ":";
		text = text + this.GUID + ":";
		text = text + this.UseNAT.ToString() + ":";
		return text + this.steamID;
	}
}
