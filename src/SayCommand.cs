/*
 * Broadcasts the command's words as a chat message through the game manager, passing -1 and
 * "Server" as the other arguments.
 */
using System;

public class SayCommand : ConsoleCommand {

    private GameManager gameManager;

    public SayCommand(GameConsole _console, GameManager _gm) : base(_console) {
        gameManager = _gm;
    }

    public override string[] GetCommands() {
        return new string[] { "say", string.Empty };
    }

    public override void Execute(string[] _params) {
        string message = string.Empty;
        // Every word gets a leading space, so the message starts with one. With no words, an empty
        // message is still sent.
        for(int i = 0; i < _params.Length; i++) {
            message += " " + _params[i];
        }
        gameManager.SendChatMessage(message, -1, "Server");
    }

    public override String GetHelp() {
        return "Sends a message to all connected clients";
    }
}
