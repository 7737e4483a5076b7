/// <summary>
/// Answers the account screen's question of how the game stands with Steam: the sign-in is asked
/// again and its message is what the screen shows.
/// </summary>
public class SteamServerModeNotice
{
	public static void SendResponse()
	{
		SingletonMonoBehaviour<Authenticator>.Instance.LoginUserOnStartup(delegate(string _playerName, bool _bLoginSuccessfull, string _msg)
		{
			NGuiWdwAccountSteam.sLoginResult = _msg;
		});
	}
}
