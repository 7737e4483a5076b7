/*
 * Defines three console commands, each giving its aliases, a description and an Execute action
 * that writes a line to the console. The game-over and shutdown commands hand their work to the
 * GameManager passed to their constructor. The debug-menu command ignores that manager and flips a
 * game preference, but only when the DebugInterface singleton says the debug menu is allowed.
 */
using UnityEngine;

public class GameOverCommand : ConsoleCommand
{
    private GameManager gameManager;
    public GameOverCommand(GameConsole _console, GameManager _gm) : base(_console)
    {
        this.gameManager = _gm;
    }
    public override string[] GetAliases()
    {
        return new string[]{"gameover", "go"};
    }
    public override void Execute(string[] _params)
    {
        // The message is written before EndRound runs, so it shows even if ending the round fails.
        this.m_Console.Output("Setting game state to GameOver");
        this.gameManager.EndRound();
    }
    public override string GetDescription()
    {
        return "sets the game state to GameOver";
    }
}

public class DebugMenuCommand : ConsoleCommand
{
    public DebugMenuCommand(GameConsole _console, GameManager _gm) : base(_console)
    {
    }
    public override string[] GetAliases()
    {
        return new string[]{"debugmenu", "dm"};
    }
    public override void Execute(string[] _params)
    {
        if (DebugInterface.Instance.IsDebugMenuEnabled() == true)
        {
            // _params is not read; each call just flips the stored value, so on becomes off and
            // off becomes on.
            GamePrefs.Set(EnumGamePrefs.DebugMenuEnabled, !GamePrefs.GetBool(EnumGamePrefs.DebugMenuEnabled));
            // The preference is read back after setting it, so the output reports the new state.
            this.m_Console.Output("debugmenu " + (GamePrefs.GetBool(EnumGamePrefs.DebugMenuEnabled) ? "on" : "off"));
        }
        else
        {
            // This branch runs whenever the base DebugInterface is in use, since its
            // IsDebugMenuEnabled always returns false.
            this.m_Console.Output("debugmenu disabled for this user");
        }
    }
    public override string GetDescription()
    {
        return "enables/disables the debugmenu (param=on|off)";
    }
}

public class ShutdownCommand : ConsoleCommand
{
    private GameManager gameManager;
    public ShutdownCommand(GameConsole _console, GameManager _gm) : base(_console)
    {
        this.gameManager = _gm;
    }
    public override string[] GetAliases()
    {
        // Only "shutdown" is a name a user can type here; the second entry is empty.
        return new string[]{"shutdown", string.Empty};
    }
    public override void Execute(string[] _params)
    {
        this.m_Console.Output("Shutting server down...");
        this.gameManager.Shutdown();
    }
    public override string GetDescription()
    {
        return "shuts down the game";
    }
}
