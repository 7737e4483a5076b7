using System;
using System.Collections.Generic;
using System.Collections;
using System.Net;
using UnityEngine;
using ManagedSteam;
using ManagedSteam.CallbackStructures;
using ManagedSteam.CallbackStructures.ValveMessages;
using System.Runtime.CompilerServices;
using ManagedSteam.SteamTypes;
using Result = ManagedSteam.SteamTypes.Result;

public class SteamMasterServer : MasterServerConnection {
  private IMatchmaking matchmaking;
  private List<GameServerInfo> gameServers;
  private SevenDaysServerList serverList;
  private SteamID lobbyId;
  private SteamID serverSteamId;
  private ServicesGameServer.ExceptionDelegate exceptionHandler;
  /// <summary>
  /// On a dedicated server serverList and gameServers stay null, which is why later methods
  /// null-check them.
  /// </summary>
  public SteamMasterServer() {
    if (GamePrefs.GetBool(EnumGamePrefs.DedicatedServer)) {
      return;
    }

    this.serverList = new SevenDaysServerList(this);
    this.gameServers = new List<GameServerInfo>();
  }

  public override bool Connect(MonoBehaviour _mono) {
    if (ServicesGameServer.Instance == null) {
      try {
        // Steam is set up only once per process. The second port is the game port plus one, e.g.
        // 26900 gives 26901.
        if (ServicesGameServer.Initialize(
          SteamMasterServer.ToInt(IPAddress.Any.ToString()),
          (ushort)8766,
          (ushort)this.LocalGameInfo.Port,
          (ushort)(this.LocalGameInfo.Port + 1),
          ServerMode.AuthenticationAndSecure,
          "Alpha 5") == null) {

          return false;
        }

        this.exceptionHandler = new ServicesGameServer.ExceptionDelegate(this.OnException);

        ServicesGameServer.Instance.ExceptionThrown += this.exceptionHandler;
      } catch (Exception e) {
        Debug.LogError(e.Message);
        return false;
      }
    }

    return base.Connect(_mono);
  }

  private void OnException(Exception exception) {
    Debug.LogError(exception.Message);
    Debug.LogError(exception.StackTrace);
  }

  public override void Disconnect() {
    if (this.serverList != null) {
      this.serverList.Cleanup();
    }

    if (ServicesGameServer.Instance != null) {
      ServicesGameServer.Instance.GameServer.EnableHeartbeats(false);
      ServicesGameServer.Instance.GameServer.LogOff();
      ServicesGameServer.Instance.ExceptionThrown -= this.exceptionHandler;
    }

    if (Steam.Instance != null)
    {
      // lobbyId may still be the default value if no lobby was ever created.
      Steam.Instance.Matchmaking.LeaveLobby(this.lobbyId);
    }
  }

  // We are a client that wants to know the current list of game servers
  // This list is backed by the SteamMasterServer query
  // Note that each returned game server listed can still be offline
  public override List<GameServerInfo> GetGameServerList() {
    if (GamePrefs.GetBool(EnumGamePrefs.DedicatedServer)) {
      return new List<GameServerInfo>();
    }
    // A refresh starts only when the list is empty and no refresh is running. The returned list
    // fills in later through AddGameServer.
    if (this.serverList != null && this.gameServers != null && (this.gameServers.Count == 0 && !this.serverList.isRefreshing)) {
      this.serverList.RefreshList();
    }

    return this.gameServers;
  }

  // This is called from a non-dedicated server that wants to host a server
  // This can also be used by a dedicated server
  public override IEnumerator RegisterGame(GameServerInfo _gameInfo) {
    // As an iterator, none of this runs until the coroutine is enumerated. The server must be
    // registered before the lobby and the first info update.
    this.LocalGameInfo = _gameInfo;

    this.RegisterGameServer();

    if (Steam.Instance != null) {
      // The lobby is skipped only on a dedicated server with NAT disabled.
      if (!GamePrefs.GetBool(EnumGamePrefs.DedicatedServer) || !GamePrefs.GetBool(EnumGamePrefs.DisableNAT)) {
        this.RegisterLobby();
      }
    }

    this.UpdateGameInfo();
    yield break;
  }

  public override void IncrementPlayerCount() {
    this.LocalGameInfo.CurrentPlayers++;
    this.UpdateGameInfo();
  }

  public override void DecrementPlayerCount() {
    // There is no lower bound, so an extra decrement goes below zero. Both changes republish at
    // once.
    this.LocalGameInfo.CurrentPlayers--;
    this.UpdateGameInfo();
  }

  // This is called to register the game as a lobby
  // This will then display the game in the Steam client
  //
  // Not doing this means that your game will only appear if your friends are
  // playing on the server or if the server is on the friend server list
  //
  // This really only needs to be done on a non-dedicated server, but in theory
  // on a dedicated server this lets you advertise through the Steam client's
  // server browser
  protected void RegisterLobby() {
    // Subscribe before creating so the result is not missed. The handler removes itself.
    Steam.Instance.Matchmaking.LobbyCreatedResult += new ResultEvent<LobbyCreated>(this.Matchmaking_LobbyCreatedResult);
    // Leaving first keeps this object tied to a single lobby.
    Steam.Instance.Matchmaking.LeaveLobby(this.lobbyId);
    if (GamePrefs.GetBool(EnumGamePrefs.ServerIsPublic)) {
      Steam.Instance.Matchmaking.CreateLobby(LobbyType.Public, this.LocalGameInfo.MaxPlayers);
    }
    else {
      Steam.Instance.Matchmaking.CreateLobby(LobbyType.Private, this.LocalGameInfo.MaxPlayers);
    }
  }

  public static void BroadcastDedicated(GameServerInfo gameInfo) {
    if (Steam.Instance != null && gameInfo != null) {
      // Convert.ToUInt64 throws if steamID is not a number.
      Steam.Instance.User.AdvertiseGame(
        new SteamID(Convert.ToUInt64(gameInfo.steamID)),
        SteamMasterServer.ToInt(gameInfo.IP),
        (ushort)gameInfo.Port);
    }
  }

  // Register a persistent server within the Steam backend that can have it's
  // game info queried and be joined to talk to the game
  //
  // The registration process is passed on all of the game information that
  // will subsequently be served up whenever server queries are made
  protected void RegisterGameServer() {
    // Needs ServicesGameServer.Instance, which Connect creates. Nothing below runs if
    // InitGameServer fails.
    IGameServer instance = ServicesGameServer.Instance.GameServer;
    if (instance.InitGameServer(
      SteamMasterServer.ToInt(IPAddress.Any.ToString()), (ushort)this.LocalGameInfo.Port, (ushort)(this.LocalGameInfo.Port + 1), 0u, new AppID(251570ul), "Alpha 5")) {

      instance.SetDedicatedServer(GamePrefs.GetBool(EnumGamePrefs.DedicatedServer));
      instance.SetModDir("7DTD");
      instance.SetProduct("7 Days To Die");
      instance.SetGameTags(this.LocalGameInfo.ToString());
      instance.SetMapName(this.LocalGameInfo.LevelName);
      instance.SetMaxPlayerCount(this.LocalGameInfo.MaxPlayers);
      instance.SetPasswordProtected(this.LocalGameInfo.IsPasswordProtected);
      instance.SetRegion(this.LocalGameInfo.CountryCode);
      instance.SetServerName(this.LocalGameInfo.GameName);
      instance.SetKeyValue("gamedir", "7DTD");

      instance.LogOnAnonymous();

      ServicesGameServer.Instance.GameServer.SetKeyValue("gameinfo", this.LocalGameInfo.ToString());

      if (GamePrefs.GetBool(EnumGamePrefs.DedicatedServer)) {
        instance.EnableHeartbeats(true);

        // The Steam ID and public IP are only known after logon, so they are filled in later.
        mono.StartCoroutine(this.SetConnInfo());
      }
    }
  }

  public IEnumerator SetConnInfo() {
    // Polls once per frame until logged on. There is no timeout.
    while (!ServicesGameServer.Instance.GameServer.LoggedOn()) {
      yield return new WaitForEndOfFrame();
    }

    this.serverSteamId = ServicesGameServer.Instance.GameServer.GetSteamID();

    this.LocalGameInfo.steamID = ServicesGameServer.Instance.GameServer.GetSteamID().AsUInt64.ToString();
    this.LocalGameInfo.IP = SteamMasterServer.ToAddr(ServicesGameServer.Instance.GameServer.GetPublicIP());

    ServicesGameServer.Instance.GameServer.SetKeyValue("gameinfo", this.LocalGameInfo.ToString());
  }

  public void UpdateGameInfo() {
    if (ServicesGameServer.Instance != null) {
      ServicesGameServer.Instance.GameServer.SetKeyValue("gameinfo", this.LocalGameInfo.ToString());
    }

    if (Steam.Instance != null) {
      Steam.Instance.Matchmaking.SetLobbyData(this.lobbyId, "gameinfo", this.LocalGameInfo.ToString());
    }
  }

  protected void Matchmaking_LobbyCreatedResult(LobbyCreated value, bool ioFailure) {
    if (value.Result == Result.OK) {
      this.lobbyId = value.SteamIDLobby;

      // An IP without a dot is taken as not dotted IPv4, so clients are told to use NAT and the
      // port is cleared.
      if (!this.LocalGameInfo.IP.Contains(".")) {
        this.LocalGameInfo.IP = "NAT Connection";
        this.LocalGameInfo.Port = 0;
      }

      if (!GamePrefs.GetBool(EnumGamePrefs.DedicatedServer)) {
        this.LocalGameInfo.CurrentPlayers = 1;
      }

      // Without a server Steam ID, the lobby ID identifies the game.
      if (this.LocalGameInfo.steamID == string.Empty) {
        this.LocalGameInfo.steamID = this.lobbyId.AsUInt64.ToString();
      }

      Steam.Instance.Matchmaking.SetLobbyData(value.SteamIDLobby, "gameinfo", this.LocalGameInfo.ToString());
    }

    // Unsubscribes whether or not creation succeeded.
    Steam.Instance.Matchmaking.LobbyCreatedResult -= new ResultEvent<LobbyCreated>(this.Matchmaking_LobbyCreatedResult);
  }

  public static uint ToInt(string addr) {
    uint addressInOrder = (uint)IPAddress.HostToNetworkOrder(
      BitConverter.ToInt32(IPAddress.Parse(addr).GetAddressBytes(), 0)
    );
    return addressInOrder;
  }

  public static string ToAddr(uint address) {
    string[] ipPartials = new IPAddress(address).ToString().Split('.');
    string ipString = ipPartials[3] + "." + ipPartials[2] + "." + ipPartials[1] + "." + ipPartials[0];
    return ipString;
  }

  public void AddGameServer(GameServerInfo gameInfo) {
    // Replaces an equal entry and moves it to the end.
    if (this.gameServers != null && this.gameServers.Contains(gameInfo)) {
      this.gameServers.Remove(gameInfo);
    }

    if (this.gameServers != null) {
      this.gameServers.Add(gameInfo);
    }
  }

  public static IEnumerator SetUpNAT() {
    // Get NAT facilitator address
    WWW www = new WWW(GameConstants.FacilitatorUrl);
    while (!www.isDone) {
      yield return new WaitForEndOfFrame();
    }

    // Expects exactly "host:port". Any other shape logs an error, and a non-numeric port throws.
    string[] data = www.text.Split(':');
    if (data.Length == 2) {
      Network.natFacilitatorIP = data[0];
      Network.natFacilitatorPort = Convert.ToInt32(data[1]);
    }
    else {
      Debug.LogError("Could not retrieve NAT Server!");
    }

    yield break;
  }
}
