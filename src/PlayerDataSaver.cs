using System;
using System.Collections;
using System.IO;

/// <summary>
/// Keeps the player's record (name, version played, time) in the Player folder of the data
/// folder; the version check reads its result from sCheckVersionResult ("OK", "OK#newer", "NOK").
/// </summary>
public class PlayerDataSaver
{
    public const string OK = "OK";
    public const string NOK = "NOK";

    public static string sCheckVersionResult = string.Empty;

    public static IEnumerator SavePlayerData(string _playerName)
    {
        string dir = GameUtils.GetDataPath(GameConstants.PlayerSaveFolderName);
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + "/" + SingletonMonoBehaviour<Authenticator>.Instance.GetSaveFileName(_playerName) + ".txt",
            _playerName + "\n" + GameConstants.VersionString + "\n" + DateTime.Now.ToString("o") + "\n");
        yield break;
    }
}
