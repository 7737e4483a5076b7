/// <summary>
/// Callback that receives a player name, a login success flag and a message.
/// </summary>
public delegate void LoginUserCallback(string _playername, bool _bLoginSuccessfull, string _msg);
