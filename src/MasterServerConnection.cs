/*
 * Base class for master-server links that describe and publish the locally hosted game. The
 * constructor fills a GameServerInfo from game preferences and network state. Connect stores the
 * MonoBehaviour and, only when this peer is the server, starts the subclass's RegisterGame
 * coroutine on it. Subclasses supply registration, disconnection and the server list, and the
 * player-count methods change LocalGameInfo in place.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

public abstract class MasterServerConnection
{
	protected MonoBehaviour mono;

	private GameServerInfo localGameInfo;

	public abstract void Disconnect();

	public abstract IEnumerator RegisterGame(GameServerInfo gameInfo);

	public abstract List<GameServerInfo> GetGameServerList();

	public MasterServerConnection()
	{
		LocalGameInfo = new GameServerInfo();
		LocalGameInfo.GameType = "7DTD";
		// The text "GameMode" is removed from the mode pref, so a value such as "GameModeSurvival"
		// is stored as "Survival".
		LocalGameInfo.GameMode = GamePrefs.GetString(EnumGamePrefs.GameMode).Replace("GameMode", string.Empty);
		LocalGameInfo.GameName = GamePrefs.GetString(EnumGamePrefs.GameName);
		LocalGameInfo.IP = GamePrefs.GetString(EnumGamePrefs.ServerIP);
		LocalGameInfo.IsDedicated = GamePrefs.GetBool(EnumGamePrefs.DedicatedServer);
		LocalGameInfo.GUID = Network.player.guid;
		// Besides filling the info, this sets the password incoming connections must give; an
		// empty pref clears it, and the protection flag below is read back from that result.
		if (GamePrefs.GetString(EnumGamePrefs.ServerPassword).Length > 0)
		{
			Network.incomingPassword = GamePrefs.GetString(EnumGamePrefs.ServerPassword);
		}
		else
		{
			Network.incomingPassword = string.Empty;
		}
		LocalGameInfo.IsPasswordProtected = Network.incomingPassword.Length > 0;
		LocalGameInfo.LevelName = GamePrefs.GetString(EnumGamePrefs.GameWorld);
		LocalGameInfo.MaxPlayers = GamePrefs.GetInt(EnumGamePrefs.ServerMaxPlayerCount);
		LocalGameInfo.GameHost = ((!GameManager.IsDedicatedServer) ? GamePrefs.GetString(EnumGamePrefs.PlayerName) : GamePrefs.GetString(EnumGamePrefs.ServerName));
		LocalGameInfo.Port = GamePrefs.GetInt(EnumGamePrefs.ServerPort);
		LocalGameInfo.UseNAT = (!Network.HavePublicAddress() && !GamePrefs.GetBool(EnumGamePrefs.DisableNAT) && GamePrefs.GetBool(EnumGamePrefs.ServerIsPublic));
		LocalGameInfo.Version = "Alpha 5";
		LocalGameInfo.CountryCode = GetCountry();
	}

	public GameServerInfo LocalGameInfo
	{
		get
		{
			return localGameInfo;
		}
		set
		{
			localGameInfo = value;
		}
	}

	public virtual void IncrementPlayerCount()
	{
		LocalGameInfo.CurrentPlayers++;
	}

	public virtual void DecrementPlayerCount()
	{
		LocalGameInfo.CurrentPlayers--;
	}

	public virtual bool Connect(MonoBehaviour _mono)
	{
		mono = _mono;
		if (Network.isServer)
		{
			// Registration runs as a coroutine, so Connect returns true before it finishes; on a
			// client only the MonoBehaviour is stored.
			_mono.StartCoroutine(RegisterGame(LocalGameInfo));
		}
		return true;
	}

	public virtual string GetCountry()
	{
		// This web request runs inside the constructor; without an answer the country stays empty.
		return new WWW("http://api.hostip.info/country.php").text;
	}
}
