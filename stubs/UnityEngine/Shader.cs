// Stand-in for the engine's Shader: a named shader object (Find gives one per name) and global shader values kept statically.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Find makes and keeps an object for any name, where Unity returns null for a shader it does
    /// not have.
    /// </summary>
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

        private static void SetGlobal(string propertyName, object value) { lock (globals) globals[propertyName] = value; }
    }
}
