/// <summary>
/// How firmly a column lies in its biome: 1 deep inside, lower towards a border.
/// </summary>
public struct BiomeIntensity
{
    public byte biomeId;
    public float intensity;

    public BiomeIntensity(byte _biomeId, float _intensity)
    {
        biomeId = _biomeId;
        intensity = _intensity;
    }
}
