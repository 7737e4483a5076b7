/*
 * Gives 2D and 3D simplex noise: the input point is skewed onto an integer lattice, the simplex
 * cell holding it is found, and each corner of that cell adds a gradient contribution picked
 * through perm. Both noise methods share perm, grad3 and corner and keep no state between calls,
 * so calls need no order.
 */
using System;

/// <summary>
/// Simplex noise over one fixed permutation: the same coordinates always give the same value, in
/// about -1..1. Corners are the simplex's vertices; each adds its gradient times a radial falloff.
/// </summary>
public class PerlinSimplexNoise
{
    /// <summary>
    /// Lookups reach index 256 plus an entry of perm, so perm must be long enough for that.
    /// </summary>
    private static readonly int[] perm = TS_PerlinNoise.Permutation(0);

    private static readonly int[,] grad3 = new int[12, 3]
    {
        { 1, 1, 0 }, { -1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 },
        { 1, 0, 1 }, { -1, 0, 1 }, { 1, 0, -1 }, { -1, 0, -1 },
        { 0, 1, 1 }, { 0, -1, 1 }, { 0, 1, -1 }, { 0, -1, -1 }
    };

    // Skew and unskew factors: (sqrt(n+1)-1)/n and (1-1/sqrt(n+1))/n.
    private const float F2 = 0.366025404f;
    private const float G2 = 0.211324865f;
    private const float F3 = 1f / 3f;
    private const float G3 = 1f / 6f;

    public static float noise(float _x, float _y)
    {
        float s = (_x + _y) * F2;
        // Math.Floor rather than a cast, so a negative sum such as -0.3 gives cell -1, not 0.
        int i = (int)Math.Floor(_x + s);
        int j = (int)Math.Floor(_y + s);
        float t = (i + j) * G2;
        float x0 = _x - (i - t);
        float y0 = _y - (j - t);
        // The second corner: for input (0.5, 0.25), the cell is (0, 0) and x0 = 0.5, y0 = 0.25;
        // since x0 > y0 the corner is (1, 0), with offsets -0.289 and 0.461.
        int i1 = x0 > y0 ? 1 : 0;
        int j1 = 1 - i1;
        // Masking with 255 maps negative cells into 0..255 too, so the pattern repeats every 256
        // cells.
        int ii = i & 255;
        int jj = j & 255;
        float n = corner(perm[ii + perm[jj]], x0, y0, 0, 0.5f)
            + corner(perm[ii + i1 + perm[jj + j1]], x0 - i1 + G2, y0 - j1 + G2, 0, 0.5f)
            + corner(perm[ii + 1 + perm[jj + 1]], x0 - 1f + 2f * G2, y0 - 1f + 2f * G2, 0, 0.5f);
        return 70f * n;
    }

    public static float noise(float _x, float _y, float _z)
    {
        float s = (_x + _y + _z) * F3;
        int i = (int)Math.Floor(_x + s);
        int j = (int)Math.Floor(_y + s);
        int k = (int)Math.Floor(_z + s);
        float t = (i + j + k) * G3;
        float x0 = _x - (i - t);
        float y0 = _y - (j - t);
        float z0 = _z - (k - t);
        // The second and third corners step along the axes in order of the largest offsets.
        int i1, j1, k1, i2, j2, k2;
        if (x0 >= y0)
        {
            // For x0 0.4, y0 0.3, z0 0.1 this branch steps along x, then x and y, giving corners
            // (1,0,0) and (1,1,0).
            if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
            else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
            else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
        }
        else
        {
            if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
            else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
            else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
        }
        int ii = i & 255;
        int jj = j & 255;
        int kk = k & 255;
        float n = corner(perm[ii + perm[jj + perm[kk]]], x0, y0, z0, 0.6f)
            + corner(perm[ii + i1 + perm[jj + j1 + perm[kk + k1]]], x0 - i1 + G3, y0 - j1 + G3, z0 - k1 + G3, 0.6f)
            + corner(perm[ii + i2 + perm[jj + j2 + perm[kk + k2]]], x0 - i2 + 2f * G3, y0 - j2 + 2f * G3, z0 - k2 + 2f * G3, 0.6f)
            + corner(perm[ii + 1 + perm[jj + 1 + perm[kk + 1]]], x0 - 1f + 3f * G3, y0 - 1f + 3f * G3, z0 - 1f + 3f * G3, 0.6f);
        return 32f * n;
    }

    private static float corner(int _hash, float _x, float _y, float _z, float _radiusSq)
    {
        // Outside the radius a corner adds 0; inside, the falloff t to the fourth power scales the
        // dot product of its gradient and offset. The 2D calls pass z 0, so the gradient's third
        // column drops out.
        float t = _radiusSq - _x * _x - _y * _y - _z * _z;
        if (t < 0)
        {
            return 0;
        }
        // The hash, taken mod 12, picks one of the twelve rows of grad3.
        int g = _hash % 12;
        t *= t;
        return t * t * (grad3[g, 0] * _x + grad3[g, 1] * _y + grad3[g, 2] * _z);
    }
}
