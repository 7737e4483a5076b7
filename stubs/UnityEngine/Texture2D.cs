// Stand-in for the engine's Texture2D: a real pixel array (get/set, pack); nothing is uploaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// LoadImage and PackTextures resize the texture by replacing its pixel array. PackTextures
    /// grows the atlas with no upper limit, unlike Unity's default 2048 cap.
    /// </summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;
        public TextureFormat format { get; private set; }
        public bool mipmap { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            this.mipmap = mipmap;
            SetSize(width, height);
        }

        private void SetSize(int w, int h)
        {
            texWidth = Math.Max(w, 0);
            texHeight = Math.Max(h, 0);
            pixels = new Color[texWidth * texHeight];
        }

        // Outside coordinates repeat, as the engine's default wrap mode does.
        private int Index(int x, int y)
        {
            x = ((x % texWidth) + texWidth) % texWidth;
            y = ((y % texHeight) + texHeight) % texHeight;
            return y * texWidth + x;
        }

        public Color GetPixel(int x, int y) { return pixels.Length == 0 ? Color.clear : pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { if (pixels.Length > 0) pixels[Index(x, y)] = color; }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, texWidth, texHeight, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * texWidth + x, blockWidth);
        }

        public void Apply() { }

        // Nothing is ever rendered, so the read area comes back blank.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            int w = Math.Min((int)source.width, texWidth - destX), h = Math.Min((int)source.height, texHeight - destY);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    pixels[(destY + y) * texWidth + destX + x] = Color.clear;
        }

        // A PNG is decoded; anything else is not loaded.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h)) return false;
            Color[] decoded = null;
            if (data[0] == 0x89)
            {
                try { decoded = PngDecoder.Decode(data, out w, out h); }
                catch (Exception) { return false; }
            }
            SetSize(w, h);
            if (decoded != null) pixels = decoded;
            return true;
        }

        private static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            return false;
        }

        // Shelf packing, tallest first, into the smallest power-of-two atlas that holds all (no down-scaling);
        // returns each texture's rect in 0..1 UV, in input order.
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            int n = textures.Length;
            int[] order = new int[n], px = new int[n], py = new int[n];
            long area = 0;
            for (int i = 0; i < n; i++)
            {
                order[i] = i;
                if (textures[i] != null) area += (long)(textures[i].width + padding) * (textures[i].height + padding);
            }
            Array.Sort(order, (a, b) => H(textures[b]).CompareTo(H(textures[a])));
            int aw = 1, ah = 1;
            while ((long)aw * ah < area) { if (aw <= ah) aw *= 2; else ah *= 2; }
            while (!Shelf(textures, order, padding, aw, ah, px, py)) { if (aw <= ah) aw *= 2; else ah *= 2; }
            SetSize(aw, ah);
            Rect[] rects = new Rect[n];
            for (int i = 0; i < n; i++)
            {
                Texture2D t = textures[i];
                if (t == null) continue;
                for (int y = 0; y < t.height; y++)
                    Array.Copy(t.pixels, y * t.width, pixels, (py[i] + y) * aw + px[i], t.width);
                rects[i] = new Rect((float)px[i] / aw, (float)py[i] / ah, (float)t.width / aw, (float)t.height / ah);
            }
            return rects;
        }

        private static int W(Texture2D t) { return t == null ? 0 : t.width; }
        private static int H(Texture2D t) { return t == null ? 0 : t.height; }

        private static bool Shelf(Texture2D[] textures, int[] order, int padding, int aw, int ah, int[] px, int[] py)
        {
            int x = 0, y = 0, shelfHeight = 0;
            foreach (int i in order)
            {
                int w = W(textures[i]), h = H(textures[i]);
                if (w > aw) return false;
                if (x + w > aw) { x = 0; y += shelfHeight + padding; shelfHeight = 0; }
                if (y + h > ah) return false;
                px[i] = x; py[i] = y;
                x += w + padding;
                shelfHeight = Math.Max(shelfHeight, h);
            }
            return true;
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }
}
