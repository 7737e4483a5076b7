using System;
using System.Runtime.InteropServices;
using UnityEngine;

// The start: does what the player of the engine would do, building the objects that the game's scenes hold.
public static class Program
{
    public static int Main(string[] args)
    {
        // Ctrl-C and closing the console quit as closing the engine's window does: through
        // Application.Quit, so that every script gets OnApplicationQuit.
        using (PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Quit))
        using (PosixSignalRegistration close = PosixSignalRegistration.Create(PosixSignal.SIGHUP, Quit))
        {
            Scenes.RegisterAll();
            Player.LoadScene(0);
            Scenes.SignInSteamAccount();
            Player.Run();
        }
        return 0;
    }

    static void Quit(PosixSignalContext _context)
    {
        _context.Cancel = true;
        Application.Quit();
    }
}
