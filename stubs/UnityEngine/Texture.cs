// Stand-in for the engine's Texture: base of image assets; size and sampling settings only (nothing is drawn).
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int texWidth, texHeight;

        public virtual int width { get { return texWidth; } set { texWidth = value; } }
        public virtual int height { get { return texHeight; } set { texHeight = value; } }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
}
