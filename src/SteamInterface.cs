/*
 * Wraps the ManagedSteam library as a singleton component. Creating the singleton starts Steam,
 * Update pumps Steam and the game server service every frame, and OnDestroy tears them down. Login
 * initializes Steam once and logs any initialization failure instead of throwing. It then
 * subscribes to friend and matchmaking events, so that invitations and server change requests lead
 * to a ConnectionManager connect.
 */
using System;
using UnityEngine;

using ManagedSteam;
using ManagedSteam.CallbackStructures;
using ManagedSteam.Exceptions;
using ManagedSteam.SteamTypes;

public class SteamInterface : SingletonMonoBehaviour<SteamInterface>
{
    protected override void singletonCreated()
    {
        // Login is tried as soon as the singleton is first stored; later calls, such as from the
        // account window, return early once Steam is up.
        Login();
    }

    public bool Login()
    {
        // An existing Steam instance means initialization already succeeded, so nothing is
        // repeated and no handler is subscribed twice.
        if (Steam.Instance != null)
        {
            return true;
        }
        Debug.Log("Initializing Steam");

        // Each failure type is logged with a hint and swallowed; execution falls through to the
        // check below, which returns false.
        try
        {
            Steam.Initialize();
        }
        catch (AlreadyLoadedException e)
        {
            string error =
                "The native dll is already loaded, this should not happen if ReleaseManagedResources is used and Steam.Initialize() is only called once.";
            Debug.LogError(error, this);
            Debug.LogError(e.Message, this);
        }
        catch (SteamInitializeFailedException e)
        {
            string error =
                "Could not initialize the native Steamworks API. This is usually caused by a missing steam_appid.txt file or if the Steam client is not running.";
            Debug.LogError(error, this);
            Debug.LogError(e.Message, this);
        }
        catch (SteamInterfaceInitializeFailedException e)
        {
            string error =
                "Could not initialize the wanted versions of the Steamworks API. Make sure that you have the correct Steamworks SDK version. See the documentation for more info.";
            Debug.LogError(error, this);
            Debug.LogError(e.Message, this);
        }
        catch (System.DllNotFoundException e)
        {
            string error =
                "Could not load a dll file. Make sure that the steam_api.dll/libsteam_api.dylib file is placed at the correct location. See the documentation for more info.";
            Debug.LogError(error, this);
            Debug.LogError(e.Message, this);
        }
        // Handlers are attached only after a successful initialization; OnDestroy removes the same
        // four.
        if (Steam.Instance != null)
        {
            Debug.Log("Steam IF: "+ Steam.Instance);

            Steam.Instance.ExceptionThrown += ExceptionThrown;

            Steam.Instance.Friends.GameLobbyJoinRequested += Friends_GameLobbyJoinRequested;
            Steam.Instance.Friends.GameServerChangeRequested += Friends_GameServerChangeRequested;
            Steam.Instance.Matchmaking.LobbyEnterResult += Matchmaking_LobbyEnterResult;

            return true;
        }
        return false;
    }

    protected void Friends_GameServerChangeRequested(GameServerChangeRequested value)
    {
        // Expects host:port; for example, "host:26900" gives address "host" and port 26900. Any
        // other number of parts leaves port at 0, and a port of 0 means no connection is
        // attempted.
        string[] parts = value.Server.Split(':');

        string address = string.Empty;
        int port = 0;
        if (parts.Length == 2)
        {
            address = parts[0];
            port = Convert.ToInt32(parts[1]);
        }
        if (port != 0)
        {
            SingletonMonoBehaviour<ConnectionManager>.Instance.Connect(address, port, value.Password);
        }
    }

    protected void Friends_GameLobbyJoinRequested(GameLobbyJoinRequested value)
    {
        // The outcome of the join arrives through LobbyEnterResult, which is handled below.
        Steam.Instance.Matchmaking.JoinLobby(value.LobbyID);
    }

    public void Matchmaking_LobbyEnterResult(LobbyEnter value, bool ioFailure)
    {
        // An I/O failure or any response other than Success ends here with a log entry and no
        // connection.
        if (ioFailure || value.ChatRoomEnterResponse != ChatRoomEnterResponse.Success)
        {
            Debug.LogError("Lobby enter failed: " + value.ChatRoomEnterResponse);
            return;
        }
        // Server details are parsed from the lobby's gameinfo data, while the player count comes
        // from the lobby's member count.
        string info = Steam.Instance.Matchmaking.GetLobbyData(value.SteamIDLobby, "gameinfo");
        GameServerInfo gameServerInfo = new GameServerInfo(info);
        gameServerInfo.CurrentPlayers = Steam.Instance.Matchmaking.GetNumLobbyMembers(value.SteamIDLobby);

        SingletonMonoBehaviour<ConnectionManager>.Instance.Connect(gameServerInfo, null);
    }

    protected void ExceptionThrown(Exception e)
    {
        Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
    }

    protected void Update()
    {
        if (Steam.Instance != null)
        {
            Steam.Instance.Update();
        }
        // The game server service is pumped only while it reports itself available.
        if (ServicesGameServer.Instance != null && ServicesGameServer.Instance.IsAvailable)
        {
            ServicesGameServer.Instance.Update();
        }
    }

    protected void OnDestroy()
    {
        // Only the stored singleton cleans up, so a destroyed persistent duplicate does not shut
        // down Steam for the surviving instance.
        if (SingletonMonoBehaviour<SteamInterface>.Instance == this)
        {
            if (ServicesGameServer.Instance != null)
            {
                // In the editor only managed resources are released; in a build the service is
                // shut down.
                if (Application.isEditor)
                {
                    ServicesGameServer.Instance.ReleaseManagedResources();
                }
                else
                {
                    ServicesGameServer.Instance.Shutdown();
                }

            }
            if (Steam.Instance != null)
            {
                // Unsubscribes the same handlers Login attached, before Steam itself is released
                // or shut down.
                Steam.Instance.ExceptionThrown -= ExceptionThrown;

                Steam.Instance.Friends.GameLobbyJoinRequested -= Friends_GameLobbyJoinRequested;
                Steam.Instance.Friends.GameServerChangeRequested -= Friends_GameServerChangeRequested;
                Steam.Instance.Matchmaking.LobbyEnterResult -= Matchmaking_LobbyEnterResult;

                if (Application.isEditor)
                {
                    Steam.Instance.ReleaseManagedResources();
                }
                else
                {
                    Steam.Instance.Shutdown();
                }
            }
        }
    }
}
