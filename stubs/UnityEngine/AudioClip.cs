// Stand-in for the engine's AudioClip: a named sound with its length; no samples are played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip(string name, float length) { this.name = name; this.length = length; }

        public float length { get; private set; }
    }
}
