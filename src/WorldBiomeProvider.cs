using System;
using System.Collections.Generic;

/// <summary>
/// Biomes from two seeded noise fields, temperature and humidity. Serves both the enum lookup of
/// the decorators and the BiomeDefinition lookup of the terrain generators.
/// </summary>
public class WorldBiomeProvider : IBiomeProvider
{
    /// <summary>
    /// The values are the biome ids stored in chunks; they match the biome cases of
    /// TerrainFromPerlinNoise.
    /// </summary>
    public enum Biome : byte
    {
        DESERT = 1,
        MOUNTAINS = 2,
        FOREST = 4,
        PLAINS = 5,
        SNOW = 9
    }

    private TS_PerlinNoise m_TemperatureNoise;
    private TS_PerlinNoise m_HumidityNoise;
    private Dictionary<Biome, BiomeDefinition> m_Biomes = new Dictionary<Biome, BiomeDefinition>();

    public WorldBiomeProvider(int _seed)
    {
        // The terrain noise uses seed to seed+4 and seed+7.
        m_TemperatureNoise = new TS_PerlinNoise(_seed + 5);
        m_TemperatureNoise.setOctaves(4);
        m_HumidityNoise = new TS_PerlinNoise(_seed + 6);
        m_HumidityNoise.setOctaves(4);
        foreach (Biome biome in Enum.GetValues(typeof(Biome)))
        {
            m_Biomes[biome] = new BiomeDefinition((byte)biome, biome.ToString());
        }
    }

    public float GetTemperatureAt(int _x, int _z)
    {
        return TeraMath.clamp(0.5f + m_TemperatureNoise.fBm(_x * TerrainConfiguration.CONF_BASE_TEMP_FAKTOR, 0f, _z * TerrainConfiguration.CONF_BASE_TEMP_FAKTOR));
    }

    public float GetHumidityAt(int _x, int _z)
    {
        return TeraMath.clamp(0.5f + m_HumidityNoise.fBm(_x * TerrainConfiguration.CONF_BASE_HUMI_FAKTOR, 0f, _z * TerrainConfiguration.CONF_BASE_HUMI_FAKTOR));
    }

    /// <summary>
    /// Cold: snow where humid, else mountains. Warm: desert where dry, else plains. Forest between.
    /// </summary>
    public Biome getBiomeAt(int _x, int _z)
    {
        float temperature = GetTemperatureAt(_x, _z);
        float humidity = GetHumidityAt(_x, _z);
        if (temperature < 0.4f)
        {
            return humidity >= 0.5f ? Biome.SNOW : Biome.MOUNTAINS;
        }
        if (temperature > 0.6f)
        {
            return humidity < 0.5f ? Biome.DESERT : Biome.PLAINS;
        }
        return Biome.FOREST;
    }

    public byte GetBiomeIdAt(int _x, int _z)
    {
        return (byte)getBiomeAt(_x, _z);
    }

    public BiomeDefinition GetBiomeAt(int _x, int _z)
    {
        return m_Biomes[getBiomeAt(_x, _z)];
    }

    /// <summary>
    /// The share of the column and its four neighbours 8 blocks away that have the column's biome.
    /// </summary>
    public BiomeIntensity GetBiomeIntensityAt(int _x, int _z)
    {
        Biome biome = getBiomeAt(_x, _z);
        int same = 1;
        same += getBiomeAt(_x + 8, _z) == biome ? 1 : 0;
        same += getBiomeAt(_x - 8, _z) == biome ? 1 : 0;
        same += getBiomeAt(_x, _z + 8) == biome ? 1 : 0;
        same += getBiomeAt(_x, _z - 8) == biome ? 1 : 0;
        return new BiomeIntensity((byte)biome, same / 5f);
    }
}
