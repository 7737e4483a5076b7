using System;

/// <summary>
/// Gradient noise in 3D with a permutation drawn from the seed, and fractional Brownian motion
/// over it: each octave doubles the frequency and halves the amplitude.
/// </summary>
public class TS_PerlinNoise
{
    private int[] perm;
    private int octaves = 1;

    public TS_PerlinNoise(int _seed)
    {
        perm = Permutation(_seed);
    }

    public void setOctaves(int _octaves)
    {
        octaves = _octaves;
    }

    /// <summary>
    /// The octave sum, in about -1..1.
    /// </summary>
    public float fBm(float _x, float _y, float _z)
    {
        float result = 0f;
        float amplitude = 1f;
        for (int i = 0; i < octaves; i++)
        {
            result += noise(_x, _y, _z) * amplitude;
            _x *= 2f;
            _y *= 2f;
            _z *= 2f;
            amplitude *= 0.5f;
        }
        return result;
    }

    public float noise(float _x, float _y, float _z)
    {
        int xi = (int)Math.Floor(_x);
        int yi = (int)Math.Floor(_y);
        int zi = (int)Math.Floor(_z);
        float x = _x - xi;
        float y = _y - yi;
        float z = _z - zi;
        xi &= 255;
        yi &= 255;
        zi &= 255;
        float u = fade(x);
        float v = fade(y);
        float w = fade(z);
        int a = perm[xi] + yi;
        int aa = perm[a] + zi;
        int ab = perm[a + 1] + zi;
        int b = perm[xi + 1] + yi;
        int ba = perm[b] + zi;
        int bb = perm[b + 1] + zi;
        return lerp(w,
            lerp(v, lerp(u, grad(perm[aa], x, y, z), grad(perm[ba], x - 1, y, z)),
                    lerp(u, grad(perm[ab], x, y - 1, z), grad(perm[bb], x - 1, y - 1, z))),
            lerp(v, lerp(u, grad(perm[aa + 1], x, y, z - 1), grad(perm[ba + 1], x - 1, y, z - 1)),
                    lerp(u, grad(perm[ab + 1], x, y - 1, z - 1), grad(perm[bb + 1], x - 1, y - 1, z - 1))));
    }

    /// <summary>
    /// 0..255 shuffled by the seed and repeated once, so lookups of index plus offset need no wrap.
    /// </summary>
    internal static int[] Permutation(int _seed)
    {
        System.Random random = new System.Random(_seed);
        int[] p = new int[512];
        for (int i = 0; i < 256; i++)
        {
            p[i] = i;
        }
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1);
            int tmp = p[i];
            p[i] = p[j];
            p[j] = tmp;
        }
        Array.Copy(p, 0, p, 256, 256);
        return p;
    }

    private static float fade(float _t)
    {
        return _t * _t * _t * (_t * (_t * 6f - 15f) + 10f);
    }

    private static float lerp(float _t, float _a, float _b)
    {
        return _a + _t * (_b - _a);
    }

    /// <summary>
    /// One of the twelve cube-edge directions, picked by the low four bits of the hash.
    /// </summary>
    private static float grad(int _hash, float _x, float _y, float _z)
    {
        int h = _hash & 15;
        float u = h < 8 ? _x : _y;
        float v = h < 4 ? _y : (h == 12 || h == 14 ? _x : _z);
        return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
    }
}
