using System;
using UnityEngine;

internal class DualLayerTerrainWithMediumValleys : ITerrainGenerator
{
    public DualLayerTerrainWithMediumValleys()
    {
    }

    public void setWorldSeed(int seed)
    {
    }

    public WorldBiomeProvider getBiomeProvider()
    {
        // Callers must handle a null biome provider.
        return null;
    }

    public void GenerateTerrain(World worldData, Chunk chunk, System.Random _random)
    {
    }

    //private method for Surface Layer Noise Generator with medium to low valleys and high elevations
    private static int GetSurfaceHeight(World world, int x, int z, float baseHeight, int offset)
        {
            // Only x is shifted by offset; z is used unshifted in every noise call.
            int worldX = x + offset;

            // Large-scale mountains (balanced between sharpness and smoothness)
            float noiseElevation = PerlinSimplexNoise.noise(worldX * 0.001f, z * 0.001f) * 0.5f;

            // Small-scale terrain deformations (medium influence to add more valleys but retain elevations)
            float noiseDetail1 = PerlinSimplexNoise.noise((worldX + 100) * 0.002f, z * 0.002f) * 0.25f;
            float noiseDetail2 = PerlinSimplexNoise.noise((worldX + 100) * 0.01f, z * 0.01f) * 0.25f;

            // Combine balanced noise layers
            float heightNoise = noiseElevation + noiseDetail1 + noiseDetail2;

            // Scale and return final terrain height
            return (int)(heightNoise * (world.LevelBlockYDim * 0.1f)) + (int)baseHeight;
        }

        //private method for Surface Level Noise Generator with medium valleys
    private static float GetLayerNoise(Chunk chunk, int x, int z, int localX, int localY, int heightRange, int offset)
    {
        // Truncates to int, so fractional parts of 0.8 * WaterLevel are dropped before the +2.
        int baseThreshold = (int)(WorldAccess.WaterLevel * 0.8f + 2);
        int maxHeightIncrement = (int)(heightRange * 0.1f);
        int worldX = x + offset;

        // Three octaves weighted 0.5, 0.35 and 0.15 sum to 1, so the combined amplitude matches
        // one noise call.
        float noise1 = PerlinSimplexNoise.noise(worldX * 0.0001f, z * 0.0001f) * 0.5f;
        float noise2 = PerlinSimplexNoise.noise(worldX * 0.0005f, z * 0.0005f) * 0.35f;
        float noise3 = PerlinSimplexNoise.noise(worldX * 0.02f, z * 0.02f) * 0.15f;

        float heightNoise = noise1 + noise2 + noise3;
        // Noise sum is scaled by a tenth of heightRange and lifted above the water-based
        // threshold. Example: WaterLevel 60 gives threshold 50; heightRange 200 gives increment
        // 20.
        heightNoise = heightNoise * maxHeightIncrement + baseThreshold;

        return heightNoise;
    }

    public void DecorateWorld(World worldData, Chunk chunk, System.Random _random)
    {
    }
}
