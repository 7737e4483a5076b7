using System;
using UnityEngine;

// The start: does what the player of the engine would do, building the objects that the game's scenes hold.
public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.RegisterAll();
        Player.LoadScene(0);
        Scenes.SignInSteamAccount();
        Player.Run();
        return 0;
    }
}
