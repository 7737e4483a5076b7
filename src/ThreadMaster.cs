using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Creates the game's named background threads (unstarted) and keeps track of the running ones.
/// </summary>
public static class ThreadMaster
{
    private static Dictionary<string, Thread> threads = new Dictionary<string, Thread>();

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
        lock (threads)
            threads[_name] = _t;
        return _t;
    }

    public static void Remove(string _name)
    {
        if (_name == null)
            return;
        lock (threads)
            threads.Remove(_name);
    }

    public static string[] GetThreadNames()
    {
        lock (threads)
            return new List<string>(threads.Keys).ToArray();
    }
}
