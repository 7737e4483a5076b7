/*
 * Kicks one connected player from the console by exact name, ignoring spaces and case. An optional
 * reason is carried in a KickPackage, sent before the player's clients are disconnected.
 */
using System;

public class KickCommand : ConsoleCommand {

    private GameManager gameManager;

    public KickCommand(GameConsole _console, GameManager _gm) : base(_console) {
        gameManager = _gm;
    }

    public override string[] GetCommands() {
        return new string[] { "kick", string.Empty };
    }

    public override void Execute(string[] _params) {
        if (_params.Length > 0) {
            string username = _params[0];
            string reason = string.Empty;
            if (_params.Length > 1) {
                // Each extra word is appended after a space, so "kick bob afk now" gives the
                // reason " afk now".
                for (int i = 1; i < _params.Length; i++) {
                    reason += " " + _params[i];
                }
            }

            foreach (EntityPlayer player in gameManager.World.Players.Values) {
                if (player.EntityName.Replace(" ", string.Empty).ToLower() == username.Replace(" ", string.Empty).ToLower()) {
                    m_Console.Output(string.Format("Kicking Player {0}", username));
                    SingletonMonoBehaviour<ConnectionManager>.Instance.SendToConnectedClients(player.entityId, 1, new KickPackage(reason));

                    foreach (ClientInfo clientInfo in SingletonMonoBehaviour<ConnectionManager>.Instance.GetClients()) {
                        // Any client whose entity id equals the player's is disconnected.
                        if (player.entityId == SingletonMonoBehaviour<ConnectionManager>.Instance.GetEntityIdOfClient(clientInfo.clientId)) {
                            SingletonMonoBehaviour<ConnectionManager>.Instance.DisconnectClient(clientInfo.clientId, false);
                        }
                    }

                    // Stops at the first matching player; if no player matches, nothing is
                    // printed.
                    break;
                }
            }
        } else {
            m_Console.Output("Invalid syntax. " + GetHelp());
        }
    }

    public override String GetHelp() {
        return "Kicks user with optional reason. \"kick playername reason\"";
    }
}
