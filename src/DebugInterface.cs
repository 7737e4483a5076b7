/*
 * Keeps one shared set of debug hooks, made on first use and reused after that. The base class's
 * hooks do nothing or return false. If a debug assembly file sits in the folder above the game's
 * data folder, an instance of a type loaded from that file is used instead, so its overrides can
 * switch on god mode and the debug menu.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public class DebugInterface
{
    private static DebugInterface instance;
    public DebugInterface()
    {
    }
    public static DebugInterface Instance
    {
        get
        {
            // The instance is made on the first read and cached after that; nothing here locks, so
            // this relies on being called from one thread.
            if (DebugInterface.instance == null)
            {
                DebugInterface.instance = DebugInterface.Create();
            }
            return DebugInterface.instance;
        }
    }
    private static DebugInterface Create()
    {
        if (DebugInterface.instance != null)
        {
            return DebugInterface.instance;
        }
        // Application.dataPath plus "/.." points at the folder that holds the data folder.
        string text = Application.dataPath + "/../7dtd_debug.dll";
        if (GameUtils.FileExists(text) == true)
        {
            byte[] rawAssembly = GameUtils.ReadAllBytes(text);
            Assembly assembly = Assembly.Load(rawAssembly);
            Type type = assembly.GetType("DebugInterfaceTesters");
            Debug.Log("Loaded debug IF type=" + type);
            // The cast only works if the loaded type derives from DebugInterface.
            DebugInterface.instance = (DebugInterface)Activator.CreateInstance(type);
        }
        else
        {
            // With no file, the do-nothing base class is used, so IsDebugMenuEnabled and IsGodMode
            // return false.
            DebugInterface.instance = new DebugInterface();
        }
        return DebugInterface.instance;
    }
    public virtual void CheckAdditionalGameControls(World _world)
    {
    }
    public virtual bool IsDebugMenuEnabled()
    {
        return false;
    }
    public virtual void MoveGodMode(MovementInput movementInput, Entity2 _entity)
    {
    }
    public virtual void GodModeMoveEntity(Entity2 _entity, float _moveForward, float _moveStrafe)
    {
    }
    public virtual void GodModeMoveEntityFree(Entity _entity, float _mForward, float _mStrafe)
    {
    }
    public virtual bool IsGodMode(Entity2 _entity)
    {
        return false;
    }
}
