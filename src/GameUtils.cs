using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class GameUtils
{
    public enum EnumHitDirection
    {
        Forward,
        Back,
        Left,
        Right,
        None
    }

    /// <summary>The class tables hold names as they stand; nothing is decoded.</summary>
    public static string DecodeName(char[] _name)
    {
        return new string(_name);
    }

    /// <summary>The program's data folder; every data path below is taken from it.</summary>
    public static string GetDataPath(string _relPath)
    {
        return Application.dataPath + "/" + _relPath;
    }

    public static string GetGamePath(string _relPath) { return GetDataPath(_relPath); }

    public static string GetGameDir(string _relPath) { return GetDataPath(_relPath); }

    /// <summary>The data folder itself (the ban file lives there).</summary>
    public static string GetDataDir()
    {
        return Application.dataPath;
    }

    /// <summary>The folder the program was started from.</summary>
    public static string GetLauncherPath()
    {
        return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
    }

    /// <summary>Reads the saved settings again.</summary>
    public static void ReloadGameSettings()
    {
        GamePrefs.Instance.Load();
    }

    public static bool FileExists(string _path) { return File.Exists(_path); }

    public static byte[] ReadAllBytes(string _path) { return File.ReadAllBytes(_path); }

    /// <summary>The files of a folder that match the pattern, as FileInfo; none if it doesn't exist.</summary>
    public static object[] GetFiles(string _dir, string _pattern)
    {
        if (!Directory.Exists(_dir))
            return new object[0];
        return new DirectoryInfo(_dir).GetFiles(_pattern);
    }

    public static string RemoveExtension(string _name, string _extension)
    {
        if (_extension != null && _extension.Length > 0 && _name.EndsWith(_extension))
            return _name.Substring(0, _name.Length - _extension.Length);
        return _name;
    }

    public static float ParseFloat(string _s) { return float.Parse(_s, CultureInfo.InvariantCulture); }

    /// <summary>"x,y,z" to a vector.</summary>
    public static Vector3 ParseVector3(string _s)
    {
        string[] p = _s.Split(',');
        return new Vector3(ParseFloat(p[0].Trim()), ParseFloat(p[1].Trim()), ParseFloat(p[2].Trim()));
    }

    public static int Fastfloor(float _f) { int i = (int)_f; return (_f < i) ? i - 1 : i; }

    public static int Floor(float _f) { return Fastfloor(_f); }

    public static int Floor(double _d) { return (int)Math.Floor(_d); }

    public static int FloorToInt(float _f) { return Fastfloor(_f); }

    public static int ToBlock(float _f) { return Fastfloor(_f); }

    /// <summary>Remainder that is never negative: Mod(-1, 16) is 15.</summary>
    public static int Mod(int _v, int _m) { int r = _v % _m; return r < 0 ? r + _m : r; }

    public static int Mod(float _v, int _m) { return Mod(Fastfloor(_v), _m); }

    public static int Min(int _a, int _b) { return _a < _b ? _a : _b; }

    public static float Min(float _a, float _b) { return _a < _b ? _a : _b; }

    public static int Max(int _a, int _b) { return _a > _b ? _a : _b; }

    public static float Max(float _a, float _b) { return _a > _b ? _a : _b; }

    public static float FastMin(float _a, float _b) { return _a < _b ? _a : _b; }

    public static float FastClamp(float _v, float _min, float _max) { return _v < _min ? _min : (_v > _max ? _max : _v); }

    /// <summary>From 0 to _value by _t.</summary>
    public static float Lerp(float _value, float _t) { return _value * _t; }

    /// <summary>The four corner heights blended into one (their mean).</summary>
    public static float Lerp(float _a, float _b, float _c, float _d) { return (_a + _b + _c + _d) * 0.25f; }

    /// <summary>A size scaled by a percentage: Scale(1, 40) is 0.4.</summary>
    public static float Scale(float _size, float _percent) { return _size * _percent / 100f; }

    public static float ToFloat(long _v) { return (float)_v; }

    public static bool StringEquals(string _a, string _b) { return string.Equals(_a, _b); }

    /// <summary>A stack of _stackSize plants drops _countPerPlant for each of them.</summary>
    public static int GetDropCount(int _stackSize, int _countPerPlant) { return _stackSize * _countPerPlant; }

    /// <summary>Left padding that right-aligns a number of up to four digits of the given width.</summary>
    public static int GetNumberOffset(int _number, float _digitWidth)
    {
        return (int)(_digitWidth * Math.Max(0, 4 - _number.ToString().Length));
    }

    /// <summary>A label with a shadow one pixel down and right.</summary>
    public static void DrawLabelWithShadow(Rect _rect, string _text, GUIStyle _style, Color _shadow, Color _color)
    {
        Color old = _style.normal.textColor;
        _style.normal.textColor = _shadow;
        GUI.Label(new Rect(_rect.x + 1f, _rect.y + 1f, _rect.width, _rect.height), _text, _style);
        _style.normal.textColor = _color;
        GUI.Label(_rect, _text, _style);
        _style.normal.textColor = old;
    }

    public static void SetCollidersEnabled(Transform _t, bool _bEnabled)
    {
        Collider c = _t.GetComponent<Collider>();
        if (c != null)
            c.enabled = _bEnabled;
        for (int i = 0; i < _t.childCount; i++)
            SetCollidersEnabled(_t.GetChild(i), _bEnabled);
    }

    public static void SetLayerRecursively(GameObject _go, int _layer)
    {
        _go.layer = _layer;
        for (int i = 0; i < _go.transform.childCount; i++)
            SetLayerRecursively(_go.transform.GetChild(i).gameObject, _layer);
    }
}
