/*
 * Keeps favorite servers as a list that is stored in one game pref string, with the entries joined
 * by ';'. Connect must run first because it creates the list. It reads the pref, resets it to
 * empty if reading throws, and parses it. RegisterGame and RemoveGame change the list and rewrite
 * the pref right away. Disconnect saves the list and then clears it in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FavoriteServers : MasterServerConnection
{
	private List<GameServerInfo> servers;

	private string favoritesData;

	public FavoriteServers()
	{
	}

	public override bool Connect(MonoBehaviour _mono)
	{
		this.servers = new List<GameServerInfo>();
		try
		{
			this.favoritesData = GamePrefs.GetString(EnumGamePrefs.FavoriteServersList);
		}
		catch (Exception ex)
		{
			Debug.LogError("Error retrieving favorites data.\n" + ex.Message + "\n" + ex.StackTrace);
			GamePrefs.Set(EnumGamePrefs.FavoriteServersList, string.Empty);
			this.favoritesData = string.Empty;
		}
		this.LoadData();
		return true;
	}

	public override void Disconnect()
	{
		this.SaveData();
		this.servers.Clear();
	}

	public override IEnumerator RegisterGame(GameServerInfo gameInfo)
	{
		// If Connect has not created the list yet, this waits one end-of-frame a single time
		// before adding.
		if (this.servers == null)
		{
			yield return new WaitForEndOfFrame();
		}
		this.servers.Add(gameInfo);
		this.SaveData();
	}

	public void RemoveGame(GameServerInfo gameInfo)
	{
		this.servers.Remove(gameInfo);
		this.SaveData();
	}

	public override List<GameServerInfo> GetGameServerList()
	{
		return this.servers;
	}

	protected void LoadData()
	{
		// An empty pref leaves the list empty, because Split would otherwise yield one empty
		// segment.
		if (this.favoritesData.Length == 0)
		{
			return;
		}
		string[] array = this.favoritesData.Split(new char[]
		{
			';'
		});
		for (int i = 0; i < array.Length; i++)
		{
			// Each ';'-separated segment is parsed by the GameServerInfo string constructor.
			GameServerInfo item = new GameServerInfo(array[i]);
			this.servers.Add(item);
		}
	}

	protected void SaveData()
	{
		string text = string.Empty;
		foreach (GameServerInfo gameServerInfo in this.servers)
		{
			text = text + gameServerInfo.ToString() + ";";
		}
		// This trims the trailing separator, so "a;b;" becomes "a;b". An empty list gives
		// Substring(0, 0), which stores an empty string.
		text = text.Substring(0, (text.Length - 1 <= 0) ? text.Length : (text.Length - 1));
		GamePrefs.Set(EnumGamePrefs.FavoriteServersList, text);
	}
}
