// Stand-in for the engine's Font: a named font asset (no glyphs).
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }
}
