/// <summary>
/// Small float helpers for the terrain generators.
/// </summary>
public class TeraMath
{
    public static float clamp(float _value)
    {
        if (_value < 0f)
        {
            return 0f;
        }
        return _value > 1f ? 1f : _value;
    }

    /// <summary>
    /// Trilinear interpolation inside the box x1..x2, y1..y2, z1..z2. In the q names the first
    /// digit is x, the second z and the third y (0 = low side, 1 = high side).
    /// </summary>
    public static float triLerp(float _x, float _y, float _z, float _q000, float _q001, float _q010, float _q011, float _q100, float _q101, float _q110, float _q111, float _x1, float _x2, float _y1, float _y2, float _z1, float _z2)
    {
        float x00 = lerp(_x, _x1, _x2, _q000, _q100);
        float x01 = lerp(_x, _x1, _x2, _q001, _q101);
        float x10 = lerp(_x, _x1, _x2, _q010, _q110);
        float x11 = lerp(_x, _x1, _x2, _q011, _q111);
        float r0 = lerp(_y, _y1, _y2, x00, x01);
        float r1 = lerp(_y, _y1, _y2, x10, x11);
        return lerp(_z, _z1, _z2, r0, r1);
    }

    private static float lerp(float _x, float _x1, float _x2, float _q0, float _q1)
    {
        return _q0 + (_x - _x1) / (_x2 - _x1) * (_q1 - _q0);
    }
}
