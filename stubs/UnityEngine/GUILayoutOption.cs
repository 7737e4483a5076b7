// Stand-in for the engine's GUILayoutOption: one layout setting (kind and value) passed to GUILayout calls.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Type { fixedWidth, fixedHeight, stretchHeight }

        internal readonly Type type;
        internal readonly object value;

        internal GUILayoutOption(Type type, object value) { this.type = type; this.value = value; }
    }
}
