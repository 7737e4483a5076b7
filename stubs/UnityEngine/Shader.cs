// Stand-in for the engine's Shader: a named shader object (Find gives one per name) and global shader values kept statically.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        private Shader(string name) { this.name = name; }

        public static Shader Find(string name)
        {
            lock (byName)
            {
                Shader s;
                if (!byName.TryGetValue(name, out s)) byName[name] = s = new Shader(name);
                return s;
            }
        }

        public static void SetGlobalColor(string propertyName, Color color) { SetGlobal(propertyName, color); }
        public static void SetGlobalVector(string propertyName, Vector4 vec) { SetGlobal(propertyName, vec); }
        public static void SetGlobalFloat(string propertyName, float value) { SetGlobal(propertyName, value); }
        public static void SetGlobalTexture(string propertyName, Texture tex) { SetGlobal(propertyName, tex); }
        public static Color GetGlobalColor(string propertyName) { return GetGlobal(propertyName, new Color(0f, 0f, 0f, 0f)); }
        public static Vector4 GetGlobalVector(string propertyName) { return GetGlobal(propertyName, Vector4.zero); }
        public static float GetGlobalFloat(string propertyName) { return GetGlobal(propertyName, 0f); }
        public static Texture GetGlobalTexture(string propertyName) { return GetGlobal<Texture>(propertyName, null); }

        private static void SetGlobal(string propertyName, object value) { lock (globals) globals[propertyName] = value; }
        private static T GetGlobal<T>(string propertyName, T fallback)
        {
            lock (globals) { object v; return globals.TryGetValue(propertyName, out v) && v is T ? (T)v : fallback; }
        }
    }
}
