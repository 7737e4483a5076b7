// Stand-in for the engine's Application: the program's data folder, level loading through the frame loop (Player), quit.
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isQuitting { get; internal set; }
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static int targetFrameRate { get; set; } = -1;

		// The level loads at the end of the current frame.
		public static void LoadLevel(string name) { Player.RequestLevel(name); }
		public static void LoadLevel(int index) { Player.RequestLevel(Player.SceneName(index) ?? index.ToString()); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Player.RequestLevelAsync(levelName); }
		public static AsyncOperation LoadLevelAsync(int index) { return Player.RequestLevelAsync(Player.SceneName(index) ?? index.ToString()); }

		// OnApplicationQuit goes out at the end of the current frame, then the loop stops.
		public static void Quit() { Player.RequestQuit(); }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}
}
