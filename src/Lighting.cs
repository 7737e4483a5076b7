/*
 * Holds a light sample of sun and block levels, a side factor and a stability level, and packs it
 * into a Color: red is sun/15 times side, green 0, blue a stability factor and alpha block/15.
 */
using UnityEngine;

public struct Lighting
{
	public static Lighting one = new Lighting(15, 15, 0);

	public static readonly float[] Ramp;

    public static readonly float[] StabilityTable;

    public byte sun;

    public byte block;

    public float side;

    public byte stability;

    public Lighting(byte _sun, byte _block, byte _stability)
    {
        this.sun = _sun;
        this.block = _block;
        this.side = 1f;
        this.stability = _stability;
    }

    static Lighting()
    {
        Lighting.Ramp = new float[16];
        for (int i = 0; i < Lighting.Ramp.Length; i++)
        {
            Lighting.Ramp[i] = (float)i / 16f;
        }
        // Stability 0 maps to 1 and each step removes 1/16, down to 0.0625 at 15; an index outside
        // 0 to 15 throws.
        Lighting.StabilityTable = new float[16];
        for (int j = 0; j < 16; j++)
        {
            Lighting.StabilityTable[j] = 1f - (float)j / 16f;
        }
    }

    public Color ToColor()
    {
        return Lighting.ToColor((int)this.sun, (int)this.block, this.side, (int)this.stability);
    }
    
    public static Color ToColor(int _sunLight, int _blockLight, float _sideFactor)
    {
        return Lighting.ToColor(_sunLight, _blockLight, _sideFactor, 0);
    }

    public static Color ToColor(int _sunLight, int _blockLight, float _sideFactor, int _stability)
	{
        // e.g. sun 15, block 6, side 0.8 and stability 4 give (0.8, 0, 0.75, 0.4).
        return new Color((float)_sunLight / 15f * _sideFactor, 0f, Lighting.StabilityTable[_stability], (float)_blockLight / 15f);
	}
}
