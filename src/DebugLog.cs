using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// A switchable log for one subsystem. A message logged with true starts a timing that the same
/// message logged with false ends; errors are always written.
/// </summary>
public class DebugLog
{
    private string tag;
    private string title;
    private bool bEnabled;
    private Dictionary<string, Stopwatch> timings = new Dictionary<string, Stopwatch>();

    public DebugLog(string _tag, string _title, bool _bEnabled)
    {
        tag = _tag;
        title = _title;
        bEnabled = _bEnabled;
    }

    public void log(string _msg)
    {
        if (bEnabled)
            UnityEngine.Debug.Log("[" + tag + "] " + _msg);
    }

    public void log(string _msg, bool _bStart)
    {
        log(_msg, null, _bStart);
    }

    public void log(string _msg, string _detail, bool _bStart)
    {
        if (!bEnabled)
            return;
        string text = _detail != null ? _msg + " " + _detail : _msg;
        lock (timings)
        {
            if (_bStart)
            {
                timings[_msg] = Stopwatch.StartNew();
                log("start " + text);
            }
            else
            {
                Stopwatch sw;
                log("end " + text + (timings.TryGetValue(_msg, out sw) ? " (" + sw.ElapsedMilliseconds + "ms)" : ""));
                timings.Remove(_msg);
            }
        }
    }

    public void logError(string _msg)
    {
        UnityEngine.Debug.LogError("[" + tag + "] " + title + ": " + _msg);
    }
}
