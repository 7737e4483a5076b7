using UnityEngine;

/// <summary>
/// Joins a game: connects to a server, and once the server is up or the client is connected,
/// loads the game scene, whose progress the menu shows from LevelLoadOperation.
/// </summary>
public class ConnectionManager : SingletonMonoBehaviour<ConnectionManager>
{
    public static AsyncOperation LevelLoadOperation;

    public void Connect(string _ip, int _port, string _password)
    {
        Debug.Log("Connecting to server " + _ip + ":" + _port);
        NetworkConnectionError error = Network.Connect(_ip, _port, _password ?? string.Empty);
        if (error != NetworkConnectionError.NoError)
            Debug.Log("Error connecting to server: " + error);
    }

    public void Connect(GameServerInfo _gameServerInfo, string _password)
    {
        this.Connect(_gameServerInfo.IP, _gameServerInfo.Port, _password);
    }

    protected void OnServerInitialized()
    {
        Debug.Log("Server initialized, loading " + GameConstants.cGameSceneName);
        LevelLoadOperation = Application.LoadLevelAsync(GameConstants.cGameSceneName);
    }

    protected void OnConnectedToServer()
    {
        Debug.Log("Connected to server, loading " + GameConstants.cGameSceneName);
        LevelLoadOperation = Application.LoadLevelAsync(GameConstants.cGameSceneName);
    }
}
