// Stand-in for the engine's GUILayout (automatic layout, immediate mode): draws nothing; fields and toggles return their input, buttons as GUI.pressButton names them.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { }
        // What a host or test types: a field showing a text shows what this returns for it.
        public static System.Func<string, string> typeText;
        public static string TextField(string text, params GUILayoutOption[] options) { return typeText != null ? typeText(text) : text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Type.fixedHeight, height); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(GUILayoutOption.Type.stretchHeight, expand); }
    }
}
