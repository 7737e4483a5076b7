using System.IO;
using ManagedSteam;

/// <summary>
/// Signs the player in with the Steam account and takes its name as the player name.
/// </summary>
public class Authenticator : SingletonMonoBehaviour<Authenticator>
{
    /// <summary>Calls back at once with the player's name, whether it worked and a message.</summary>
    public void LoginUserOnStartup(LoginUserCallback _callback)
    {
        if (Steam.Instance == null || !Steam.Instance.User.LoggedOn())
        {
            _callback(GamePrefs.GetString(EnumGamePrefs.PlayerName), false, "Steam is not running or not logged in");
            return;
        }
        string name = Steam.Instance.Friends.GetPersonaName();
        GamePrefs.Set(EnumGamePrefs.PlayerName, name);
        _callback(name, true, "Logged in as " + name);
    }

    /// <summary>The player's name made safe as a file name.</summary>
    public string GetSaveFileName(string _playerName)
    {
        foreach (char c in Path.GetInvalidFileNameChars())
            _playerName = _playerName.Replace(c, '_');
        return _playerName;
    }
}
