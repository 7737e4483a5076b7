// Stand-in for the engine's GUI (immediate mode): with no screen nothing is drawn; a button is pressed only as pressButton names it.
namespace UnityEngine
{
    public static class GUI
    {
        public static GUISkin skin = new GUISkin();

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        // The text of the button a host or test presses: the next button drawn with it returns true, once.
        public static string pressButton;
        public static bool Button(Rect position, string text) { return Pressed(text); }
        internal static bool Pressed(string text) { if (pressButton == null || pressButton != text) return false; pressButton = null; return true; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }
}
