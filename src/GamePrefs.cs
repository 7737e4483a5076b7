/*
 * Keeps one boxed value per EnumGamePrefs member, with a parallel flag for whether Save writes it.
 * The first use of the class builds Instance, whose constructor fills the defaults and then
 * overlays the saved file. Writes go through Set, which converts to the current value's type, and
 * then SetObject, which stores the value and tells the listeners. Save writes the flagged prefs as
 * tag, name and value records, and Load applies each record whose name and type still match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SDF;
using UnityEngine;

/// <summary>
/// Typed game settings with defaults. Persistent ones are saved on quit to the data folder and
/// read back on the next start; a game's options go to its own file (gameOptions.sdf).
/// </summary>
public class GamePrefs
{
    public const string PrefsFileName = "gameprefs.sdf";

    /// <summary>
    /// The array is sized by the count of enum members and indexed by a member's number, so members
    /// must run from 0 without gaps; a pref with no default stays null, and its int, float and bool
    /// getters and GetPrefType throw.
    /// </summary>
    private static readonly object[] values = new object[Enum.GetValues(typeof(EnumGamePrefs)).Length];
    private static readonly bool[] persistent = new bool[values.Length];
    private static readonly List<IGamePrefsChangedListener> listeners = new List<IGamePrefsChangedListener>();

    /// <summary>
    /// Instance is declared after the arrays and the list because static fields initialize in text
    /// order; placed earlier, its constructor would run SetDefaults and Load against null fields.
    /// </summary>
    public static readonly GamePrefs Instance = new GamePrefs();

    private GamePrefs()
    {
        SetDefaults();
        // Load runs after SetDefaults so saved values overwrite defaults; a saved entry whose type
        // differs from the default's type is skipped, and the default stays.
        Load();
    }

    private static void SetDefaults()
    {
        // Each default's runtime type fixes the pref's type: 1f makes overall volume a float, 6
        // makes mouse sensitivity an int, and the quoted "4096" keeps CreateLevelDim a string.
        object[,] d = new object[,]
        {
            { EnumGamePrefs.GameName, "MyGame" },
            { EnumGamePrefs.GameWorld, "Default" },
            { EnumGamePrefs.GameMode, "GameModeSurvival" },
            { EnumGamePrefs.GameVersion, string.Empty },
            { EnumGamePrefs.GameDifficulty, 2 },
            { EnumGamePrefs.DedicatedServer, false },
            { EnumGamePrefs.ServerIP, string.Empty },
            { EnumGamePrefs.ServerPort, GameConstants.DefaultServerPort },
            { EnumGamePrefs.ServerMaxPlayerCount, GameConstants.DefaultMaxPlayers },
            { EnumGamePrefs.ServerPassword, string.Empty },
            { EnumGamePrefs.ServerName, "My Game Host" },
            { EnumGamePrefs.ServerIsPublic, false },
            { EnumGamePrefs.DisableNAT, true },
            { EnumGamePrefs.ControlPanelPort, 8081 },
            { EnumGamePrefs.ControlPanelPassword, string.Empty },
            { EnumGamePrefs.BanFileName, GameConstants.BanListFile },
            { EnumGamePrefs.PlayerName, "Player" },
            { EnumGamePrefs.PlayerPassword, string.Empty },
            { EnumGamePrefs.ConnectToServerIP, "127.0.0.1" },
            { EnumGamePrefs.ConnectToServerPort, GameConstants.DefaultServerPort },
            { EnumGamePrefs.FavoriteServersList, string.Empty },
            { EnumGamePrefs.ServerPasswordCache, string.Empty },
            { EnumGamePrefs.FriendlyFire, false },
            { EnumGamePrefs.MatchLength, 10 },
            { EnumGamePrefs.FragLimit, 20 },
            { EnumGamePrefs.DayCount, 7 },
            { EnumGamePrefs.DayNightLength, 40 },
            { EnumGamePrefs.EnemySpawning, true },
            { EnumGamePrefs.RebuildMap, false },
            { EnumGamePrefs.ZombiePlayers, false },
            { EnumGamePrefs.ZombiesRun, 0 },
            { EnumGamePrefs.BuildCreate, false },
            { EnumGamePrefs.ShowAllPlayersOnMap, false },
            { EnumGamePrefs.CreateLevelName, string.Empty },
            { EnumGamePrefs.CreateLevelDim, "4096" },
            { EnumGamePrefs.DebugMenuEnabled, false },
            { EnumGamePrefs.DebugStopEnemiesMoving, false },
            { EnumGamePrefs.OptionsOverallAudioVolumeLevel, 1f },
            { EnumGamePrefs.OptionsAmbientVolumeLevel, 1f },
            { EnumGamePrefs.OptionsMusicVolumeLevel, 0.5f },
            { EnumGamePrefs.OptionsInvertMouse, false },
            { EnumGamePrefs.OptionsMouseSensitivity, 6 },
            { EnumGamePrefs.OptionsChunksViewDim, 8 },
            { EnumGamePrefs.OptionsFieldOfView, 65 },
            { EnumGamePrefs.OptionsAA, 0 },
            { EnumGamePrefs.OptionsShadowDistance, 1 },
            { EnumGamePrefs.OptionsImageEffects, true },
            { EnumGamePrefs.OptionsReflectiveWater, true },
            { EnumGamePrefs.OptionsDeferredLighting, false },
            { EnumGamePrefs.OptionsPlayerModel, "playerMale" },
            { EnumGamePrefs.OptionsPlayerModelTexture, "Player/Male/player_male" }
        };
        // Every listed pref becomes persistent here; only the DedicatedServer line below and
        // SetPersistent change that.
        for (int i = 0; i < d.GetLength(0); i++)
        {
            values[(int)(EnumGamePrefs)d[i, 0]] = d[i, 1];
            persistent[(int)(EnumGamePrefs)d[i, 0]] = true;
        }
        // A run flag, not a setting: a client start must not inherit it from a server run.
        persistent[(int)EnumGamePrefs.DedicatedServer] = false;
    }

    public static string GetString(EnumGamePrefs _e) { return (string)values[(int)_e]; }

    public static int GetInt(EnumGamePrefs _e) { return (int)values[(int)_e]; }

    public static float GetFloat(EnumGamePrefs _e) { return (float)values[(int)_e]; }

    public static bool GetBool(EnumGamePrefs _e) { return (bool)values[(int)_e]; }

    private static Type GetPrefType(EnumGamePrefs _e) { return values[(int)_e].GetType(); }

    /// <summary>Stores a value of any type, converted to the pref's type (a string is parsed).</summary>
    public static void Set(EnumGamePrefs _e, object _value)
    {
        string s = _value as string;
        // A null or string value goes to Parse: null gives an empty string for a string pref,
        // while int, float and bool parsing throw on it.
        if (_value == null || s != null)
        {
            SetObject(_e, Parse(_e, s));
            return;
        }
        // Convert.ChangeType converts to the current value's type, so Set(DayCount, 7.6) stores
        // the int 8; a value that does not convert throws before anything is stored.
        SetObject(_e, Convert.ChangeType(_value, GetPrefType(_e), CultureInfo.InvariantCulture));
    }

    /// <summary>Converts text to the pref's type; throws when it doesn't convert.</summary>
    public static object Parse(EnumGamePrefs _e, string _value)
    {
        Type t = GetPrefType(_e);
        if (t == typeof(string))
            return _value ?? string.Empty;
        if (t == typeof(int))
            return int.Parse(_value, CultureInfo.InvariantCulture);
        if (t == typeof(float))
            return float.Parse(_value, CultureInfo.InvariantCulture);
        // Any type other than string, int or float is handled as bool; bool.Parse accepts True or
        // False in any case and throws on other text such as "1".
        return bool.Parse(_value);
    }

    public static void SetObject(EnumGamePrefs _e, object _value)
    {
        // The GameMode pref passes through GameMode.GetTypeName before storing, whether the value
        // comes from Set or Load.
        if (_e == EnumGamePrefs.GameMode)
            _value = GameMode.GetTypeName((string)_value);
        // The value is stored without conversion, and its type becomes the pref's type for later
        // Parse, Set and Load, so direct callers must pass the pref's own type.
        values[(int)_e] = _value;
        // Listeners are called over a copy, so one may add or remove listeners while being told;
        // they are told even when the value did not change.
        foreach (IGamePrefsChangedListener l in listeners.ToArray())
            l.OnGamePrefChanged(_e);
    }

    public static void SetPersistent(EnumGamePrefs _e, bool _bPersistent)
    {
        // The flag takes effect at the next Save(); Load still applies any entry in the file
        // whatever the flag is.
        persistent[(int)_e] = _bPersistent;
    }

    public static void AddChangeListener(IGamePrefsChangedListener _l)
    {
        if (!listeners.Contains(_l))
            listeners.Add(_l);
    }

    public static void RemoveChangeListener(IGamePrefsChangedListener _l)
    {
        listeners.Remove(_l);
    }

    private static string GetPrefsFilePath()
    {
        return GameUtils.GetDataPath(PrefsFileName);
    }

    /// <summary>Writes the persistent prefs.</summary>
    public void Save()
    {
        List<EnumGamePrefs> list = new List<EnumGamePrefs>();
        foreach (EnumGamePrefs e in Enum.GetValues(typeof(EnumGamePrefs)))
            if (persistent[(int)e])
                list.Add(e);
        Save(GetPrefsFilePath(), list);
    }

    public void Load()
    {
        if (File.Exists(GetPrefsFilePath()))
            Load(GetPrefsFilePath());
    }

    /// <summary>Writes the given prefs as tagged entries: tag, name, value; an End tag closes.</summary>
    public void Save(string _file, List<EnumGamePrefs> _prefs)
    {
        // The parent folder is created first; File.Create then replaces any earlier file.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_file)));
        using (BinaryWriter w = new BinaryWriter(File.Create(_file)))
        {
            foreach (EnumGamePrefs e in _prefs)
            {
                object v = values[(int)e];
                // Each record is a tag byte, the member name as a length-prefixed string and then
                // the value; a value of any other type is cast to string.
                if (v is int) { w.Write((byte)SdfTagType.Int); w.Write(e.ToString()); w.Write((int)v); }
                else if (v is float) { w.Write((byte)SdfTagType.Float); w.Write(e.ToString()); w.Write((float)v); }
                else if (v is bool) { w.Write((byte)SdfTagType.Bool); w.Write(e.ToString()); w.Write((bool)v); }
                else { w.Write((byte)SdfTagType.String); w.Write(e.ToString()); w.Write((string)v); }
            }
            // Load stops only at this tag, so a file cut short before it makes ReadByte throw
            // EndOfStreamException.
            w.Write((byte)SdfTagType.End);
        }
    }

    /// <summary>Reads a file written by Save; names that are no pref any more are skipped.</summary>
    public void Load(string _file)
    {
        using (BinaryReader r = new BinaryReader(File.OpenRead(_file)))
        {
            SdfTagType tag;
            while ((tag = (SdfTagType)r.ReadByte()) != SdfTagType.End)
            {
                string name = r.ReadString();
                object v;
                switch (tag)
                {
                    case SdfTagType.Int: v = r.ReadInt32(); break;
                    case SdfTagType.Float: v = r.ReadSingle(); break;
                    case SdfTagType.Bool: v = r.ReadBoolean(); break;
                    // Any tag other than Int, Float and Bool is read as a string, matching how
                    // Save writes every other value.
                    default: v = r.ReadString(); break;
                }
                EnumGamePrefs e;
                // Records are matched by member name, and the value is kept only when its type
                // equals the current value's type; for example, a String record for an int pref is
                // skipped.
                if (Enum.TryParse<EnumGamePrefs>(name, out e) && GetPrefType(e) == v.GetType())
                    SetObject(e, v);
            }
        }
    }
}
