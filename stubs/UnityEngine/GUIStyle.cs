// Stand-in for the engine's GUIStyle (with GUIStyleState and RectOffset): holds its look settings; CalcSize gives a simple size from the text.
namespace UnityEngine
{
    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public RectOffset padding = new RectOffset(), margin = new RectOffset();

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy();
            font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
            padding = other.padding.Copy(); margin = other.margin.Copy();
        }

        // Glyphs 0.6 of the font size wide (13 px by default), lines 3 px taller than the size, plus padding.
        public Vector2 CalcSize(GUIContent content)
        {
            // Unlike Unity, which measures the font's glyphs and the content's image, this size
            // ignores font, fontStyle, wordWrap and image, and uses only character counts,
            // fontSize and padding.
            string[] lines = (content == null || content.text == null ? "" : content.text).Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = System.Math.Max(longest, l.Length);
            float size = fontSize > 0 ? fontSize : 13f;
            return new Vector2(longest * size * 0.6f + padding.horizontal, lines.Length * (size + 3f) + padding.vertical);
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;

        internal GUIStyleState Copy() { return (GUIStyleState)MemberwiseClone(); }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }

        internal RectOffset Copy() { return (RectOffset)MemberwiseClone(); }
    }
}
