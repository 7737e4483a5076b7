// Stand-in for the engine's GUIContent: the text, image and tooltip of an immediate-mode GUI element.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text = "", tooltip = "";
        public Texture image;

        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
    }
}
