// Stand-in for the engine's WWW: file:// URLs are read at once from disk; any other URL completes with the error "no network".
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        private readonly byte[] data = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { error = "no network"; return; }
            string path = Uri.UnescapeDataString(url.Substring("file://".Length));
            if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            try { data = File.ReadAllBytes(path); }
            catch (Exception e) { error = "Couldn't open file " + path + ": " + e.Message; }
        }

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }

        // A PNG gives its decoded texture; anything else an 8x8 blank one.
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(8, 8);
                t.LoadImage(data);
                return t;
            }
        }
    }
}
