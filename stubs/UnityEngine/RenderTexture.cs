// Stand-in for the engine's RenderTexture: a render target of a given size; nothing renders into it, so it stays blank.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;

        public RenderTexture(int width, int height, int depth) { texWidth = width; texHeight = height; this.depth = depth; }

        public bool Create() { return true; }
    }
}
