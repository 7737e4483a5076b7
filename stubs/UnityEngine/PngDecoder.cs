// Stand-in for the engine's image import: decodes a non-interlaced PNG (any colour type and bit depth) into bottom-up pixels.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class PngDecoder
    {
        public static Color[] Decode(byte[] d, out int width, out int height)
        {
            width = BigEndian(d, 16); height = BigEndian(d, 20);
            int depth = d[24], colorType = d[25], interlace = d[28];
            // An interlaced (Adam7) image gives null here, with width and height already set from
            // the header. Unity's PNG import, including Texture2D.LoadImage, decodes interlaced
            // files.
            if (interlace != 0) return null;
            int channels = colorType == 0 || colorType == 3 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : 4;
            byte[] palette = null, trns = null;
            MemoryStream idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= d.Length; )
            {
                int len = BigEndian(d, pos);
                string type = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
                if (type == "IDAT") idat.Write(d, pos + 8, len);
                else if (type == "PLTE") palette = Slice(d, pos + 8, len);
                else if (type == "tRNS") trns = Slice(d, pos + 8, len);
                else if (type == "IEND") break;
                pos += 12 + len;
            }
            int bitsPerPixel = channels * depth, bpp = Math.Max(1, bitsPerPixel / 8), stride = (width * bitsPerPixel + 7) / 8;
            byte[] raw = new byte[(stride + 1) * height];
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                for (int read = 0, n; read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0; read += n) { }
            byte[] cur = new byte[stride], prev = new byte[stride];
            Color[] pixels = new Color[width * height];
            float max = (1 << depth) - 1;
            float[] s = new float[channels];
            int[] v = new int[channels];
            for (int row = 0; row < height; row++)
            {
                int filter = raw[row * (stride + 1)];
                Buffer.BlockCopy(raw, row * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
                    cur[i] = (byte)(cur[i] + add);
                }
                for (int x = 0; x < width; x++)
                {
                    for (int ch = 0; ch < channels; ch++)
                    {
                        v[ch] = Sample(cur, (x * channels + ch) * depth, depth);
                        s[ch] = v[ch] / max;
                    }
                    Color col;
                    if (colorType == 3)
                    {
                        int p = v[0] * 3;
                        col = new Color(palette[p] / 255f, palette[p + 1] / 255f, palette[p + 2] / 255f, trns != null && v[0] < trns.Length ? trns[v[0]] / 255f : 1f);
                    }
                    else if (colorType == 0) col = new Color(s[0], s[0], s[0], trns != null && v[0] == BigEndian16(trns, 0) ? 0f : 1f);
                    else if (colorType == 4) col = new Color(s[0], s[0], s[0], s[1]);
                    else col = new Color(s[0], s[1], s[2], channels == 4 ? s[3] : 1f);
                    pixels[(height - 1 - row) * width + x] = col;
                }
                byte[] t = prev; prev = cur; cur = t;
            }
            return pixels;
        }

        private static int Sample(byte[] row, int bit, int depth)
        {
            if (depth == 16) return row[bit / 8] << 8 | row[bit / 8 + 1];
            if (depth == 8) return row[bit / 8];
            return row[bit / 8] >> (8 - depth - bit % 8) & ((1 << depth) - 1);
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static byte[] Slice(byte[] d, int start, int len) { byte[] r = new byte[len]; Array.Copy(d, start, r, 0, len); return r; }
        private static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
        private static int BigEndian16(byte[] d, int i) { return d.Length >= i + 2 ? d[i] << 8 | d[i + 1] : -1; }
    }
}
