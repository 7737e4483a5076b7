using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The server's console: takes command lines from any thread (the telnet client's), runs them on
/// the main thread and prints their output to the log and the telnet client.
/// </summary>
public class GameConsole : MonoBehaviour
{
    public NetTelnetServer telnetServer;

    private List<ConsoleCommand> commands = new List<ConsoleCommand>();
    private Queue<string> pendingLines = new Queue<string>();

    public void Init(GameManager _gm)
    {
        commands.Add(new SayCommand(this, _gm));
        commands.Add(new KickCommand(this, _gm));
        commands.Add(new BanCommand(this, _gm));
        commands.Add(new ShutdownCommand(this, _gm));
        commands.Add(new GameOverCommand(this, _gm));
        commands.Add(new DebugMenuCommand(this, _gm));
        commands.Add(new ConvertDtmCommand(this, _gm));
    }

    /// <summary>Queues a command line for the next frame.</summary>
    public void QueueCommandLine(string _line)
    {
        lock (pendingLines)
            pendingLines.Enqueue(_line);
    }

    public void Output(string _text)
    {
        Debug.Log(_text);
        if (telnetServer != null)
        {
            try { telnetServer.WriteToClient(_text); }
            catch (System.Exception e) { Debug.Log("Telnet output failed: " + e.Message); }
        }
    }

    protected void Update()
    {
        while (true)
        {
            string line;
            lock (pendingLines)
            {
                if (pendingLines.Count == 0)
                    return;
                line = pendingLines.Dequeue();
            }
            Execute(line);
        }
    }

    /// <summary>
    /// The first word names the command; the other words are its parameters. "help" lists the
    /// commands.
    /// </summary>
    public void Execute(string _line)
    {
        string[] words = _line.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        string name = words[0].ToLower();
        string[] args = new string[words.Length - 1];
        System.Array.Copy(words, 1, args, 0, args.Length);
        if (name == "help")
        {
            foreach (ConsoleCommand c in commands)
                Output(string.Join(", ", System.Array.FindAll(c.GetCommands(), n => n.Length > 0)) + " => " + c.GetHelp());
            return;
        }
        foreach (ConsoleCommand c in commands)
        {
            if (System.Array.IndexOf(c.GetCommands(), name) >= 0)
            {
                Output("Executing command '" + _line + "'");
                try { c.Execute(args); }
                catch (System.Exception e) { Output("Error executing '" + _line + "': " + e.Message); }
                return;
            }
        }
        Output("Unknown command '" + name + "'");
    }
}
