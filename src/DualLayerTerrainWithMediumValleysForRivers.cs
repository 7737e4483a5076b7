/*
 * Computes column heights from weighted Perlin simplex noise layers at several frequencies, scaled
 * by the world height, in two static GenerateTerrainColumn overloads. The generator interface
 * methods have empty bodies, and getBiomeProvider returns null.
 */
using System;

internal class DualLayerTerrainWithMediumValleysForRivers : ITerrainGenerator
{
    public DualLayerTerrainWithMediumValleysForRivers()
    {
    }

    public void setWorldSeed(int seed)
    {
    }

    public WorldBiomeProvider getBiomeProvider()
    {
        return null;
    }

    public void GenerateTerrain(World worldData, Chunk chunk, System.Random _random)
    {
    }

    private static int GenerateTerrainColumn(World worldData, int globalCoordX, int globalCoordZ, float valleyOffset)
    {
        float terrainNoise = 0.0f;

        // higher frequency => smaller terrain. Can be used for hilly terrain
        terrainNoise += PerlinSimplexNoise.noise((globalCoordX + 100) * 0.001f, globalCoordZ * 0.001f) * 0.5f;
        // The layer weights 0.5, 0.25 and 0.25 sum to 1.0, and the sum is then scaled by half
        // LevelBlockYDim.
        terrainNoise += PerlinSimplexNoise.noise((globalCoordX + 100) * 0.002f, globalCoordZ * 0.002f) * 0.25f;
        terrainNoise += PerlinSimplexNoise.noise((globalCoordX + 100) * 0.01f, globalCoordZ * 0.01f) * 0.25f;

        terrainNoise = terrainNoise * (worldData.LevelBlockYDim / 2f);

        // The noise height and valleyOffset are truncated separately before adding, so 64.7 and
        // 2.9 give 64 + 2 = 66.
        return ((int)terrainNoise) + (int)valleyOffset;
    }

    private static float GenerateTerrainColumn(Chunk chunk, int globalX, int globalZ, int localX, int localZ, int height)
    {
        int heightOver128 = height / 4;
        // With height 256, heightOver128 is 64 and increaseToHeight is 128, so the result is
        // (valley + terrain) * 128 + 64.
        int increaseToHeight = (int)((int)height * 0.5f);
        float valleyNoise = 0.0f;
        float terrainNoise = 0.0f; 

        // At 0.0001 the valley layer changes most slowly, and its 0.5 weight plus 0.35 and 0.15
        // sum to 1.0.
        valleyNoise += PerlinSimplexNoise.noise(globalX * 0.0001f, globalZ * 0.0001f) * 0.5f;
        terrainNoise += PerlinSimplexNoise.noise(globalX * 0.0005f, globalZ * 0.0005f) * 0.35f;

        terrainNoise += PerlinSimplexNoise.noise(globalX * 0.02f, globalZ * 0.02f) * 0.15f;

        // combined terrain and valley
        terrainNoise = (valleyNoise + terrainNoise) * (increaseToHeight) + (heightOver128);

        return terrainNoise;
    }
    
    public void DecorateWorld(World worldData, Chunk chunk, System.Random _random)
    {
    }
}
