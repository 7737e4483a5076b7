// Stand-in for the engine's GUISkin: the GUIStyles the immediate-mode GUI draws with.
namespace UnityEngine
{
    public sealed class GUISkin : Object
    {
        public GUIStyle textArea = new GUIStyle();
    }
}
