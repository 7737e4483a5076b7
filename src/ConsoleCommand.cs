/// <summary>
/// A command of the server console. Its names come from GetCommands or GetAliases (the command,
/// then a short form, "" for none), its help from GetHelp or GetDescription.
/// </summary>
public abstract class ConsoleCommand
{
    protected GameConsole m_Console;

    public ConsoleCommand(GameConsole _console)
    {
        m_Console = _console;
    }

    public virtual string[] GetCommands()
    {
        return GetAliases();
    }

    public virtual string[] GetAliases()
    {
        return new string[0];
    }

    public virtual string GetHelp()
    {
        return GetDescription();
    }

    public virtual string GetDescription()
    {
        return string.Empty;
    }

    public abstract void Execute(string[] _params);
}
