// Stand-in for the engine's Input: no key is held and no axis moves unless a test sets it; a key is "down"/"up" only in the frame of the change, and a key that goes down is also the next OnGUI pass's KeyDown event.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return held.Contains(KeyByName(name)); }
		public static bool GetKeyDown(string name) { return down.Contains(KeyByName(name)); }
		public static bool GetKeyUp(string name) { return up.Contains(KeyByName(name)); }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static bool anyKey { get { return held.Count > 0; } }
		public static Vector3 mousePosition { get; private set; } = Vector3.zero;

		// Test setters.
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && held.Add(key)) { down.Add(key); Event.KeyWentDown(key); }
			if (!pressed && held.Remove(key)) up.Add(key);
		}
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }

		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { Event.Reset(); held.Clear(); down.Clear(); up.Clear(); axes.Clear(); mousePosition = Vector3.zero; }

		// The engine's key names: "a", "1", "[1]", "space", "left shift", "mouse 0", "f1", "up", "enter".
		static KeyCode KeyByName(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.KeypadEnter;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "[+]": return KeyCode.KeypadPlus;
				case "[-]": return KeyCode.KeypadMinus;
				case "[*]": return KeyCode.KeypadMultiply;
			}
			if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
