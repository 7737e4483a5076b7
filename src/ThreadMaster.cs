/*
 * Both Create overloads pass the new thread through add, which names it and marks it background so
 * it cannot keep the process alive; callers must still call Start.
 */
using System.Threading;

/// <summary>
/// Creates the game's named background threads (unstarted).
/// </summary>
public static class ThreadMaster
{
    public static Thread Create(string _name, ThreadStart _start)
    {
        return add(new Thread(_start), _name);
    }

    public static Thread Create(string _name, ParameterizedThreadStart _start)
    {
        return add(new Thread(_start), _name);
    }

    private static Thread add(Thread _t, string _name)
    {
        _t.Name = _name;
        _t.IsBackground = true;
        return _t;
    }

    public static void Remove(string _name)
    {
    }
}
