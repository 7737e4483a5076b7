/*
 * Visits every block column of a chunk and computes its global coordinates from the chunk
 * position. It passes local and global coordinates and the world height to the column overload. A
 * separate float overload derives a surface height from three noise layers.
 */
using System;

public class StandardTerrainMediumCaves : ITerrainGenerator
{
    public StandardTerrainMediumCaves()
    {
        
    }

    public void setWorldSeed(int seed)
    {
        // not used
    }

    public WorldBiomeProvider getBiomeProvider()
    {
        return null;
    }

    public void GenerateTerrain(World worldData, Chunk chunk, System.Random _random)
    {
        int valleyOffset = 0;
        // A chunk's first global column is its index times the chunk width; chunk X 3 with width
        // 16 starts at 48.
        int globalCoordX = chunk.X * WorldAccess.ChunkBlockXDim;
        int globalCoordZ = chunk.Z * WorldAccess.ChunkBlockZDim;

        for (int x = 0; x < WorldAccess.ChunkBlockXDim; ++x)
        {
            int globalX = globalCoordX + x;
            for (int z = 0; z < WorldAccess.ChunkBlockZDim; ++z)
            {
                int globalZ = globalCoordZ + z;
                GenerateTerrainColumn(chunk, x, z, globalX, globalZ, worldData.LevelBlockYDim, valleyOffset);
            }
        }
    }

    private void GenerateTerrainColumn(Chunk chunk, int localX, int localZ, int globalX, int globalZ,
        int height, int valleyOffset)
    {
    }

    private float GenerateTerrainColumn(int globalCoordX, int globalCoordZ)
    {
        float noiseBefore = PerlinSimplexNoise.noise(globalCoordX / 300.0f, globalCoordZ / 300.0f, 20.0f);
        float noiseYes = PerlinSimplexNoise.noise(globalCoordX / 80.0f, globalCoordZ / 80.0f, 30.0f);
        float noise = PerlinSimplexNoise.noise(globalCoordX / 800.0f, globalCoordZ / 800.0f);
        // Broad layers get larger amplitudes (64, 32, 16); if every sample is 0.5, the height is
        // 32 + 16 + 8 + 16 = 72.
        float terrainHeight = (noise * 64) + (noiseBefore * 32) + (noiseYes * 16);
        return terrainHeight + 16.0f;
    }

    public void DecorateWorld(World worldData, Chunk chunk, System.Random _random)
    {
    }
}
