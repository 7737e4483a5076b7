/// <summary>
/// Answers biome id, definition, intensity, humidity and temperature for a column at x, z.
/// </summary>
public interface IBiomeProvider {
    byte GetBiomeIdAt(int _x, int _z);
    BiomeDefinition GetBiomeAt(int _x, int _z);
    BiomeIntensity GetBiomeIntensityAt(int _x, int _z);
    float GetHumidityAt(int x, int z);
    float GetTemperatureAt(int x, int z);
}
