/*
 * Walks every block column of a chunk and turns each local x/z into a global coordinate from the
 * chunk position. It hands both coordinate pairs and the world height to GenerateTerrainColumn;
 * setWorldSeed ignores the seed and getBiomeProvider returns null.
 */
using System;

public class StandardTerrainMethodNoCaves : ITerrainGenerator
{
    public StandardTerrainMethodNoCaves()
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

        for (int x = 0; x < WorldAccess.ChunkBlockXDim; ++x)
        {
            // valleyOffset shifts only the X coordinate, and at 0 the global X is just chunk
            // origin plus x.
            int globalX = chunk.X * WorldAccess.ChunkBlockXDim + x + (valleyOffset);
            for (int z = 0; z < WorldAccess.ChunkBlockZDim; ++z)
            {
                int globalZ = chunk.Z * WorldAccess.ChunkBlockZDim + z;
                GenerateTerrainColumn(chunk, x, z, globalX, globalZ, worldData.LevelBlockYDim);
            }
        }
    }

    private static void GenerateTerrainColumn(Chunk chunk, int localX, int localZ, int globalX, int globalZ, int height)
    {
    }

    public void DecorateWorld(World worldData, Chunk chunk, System.Random _random)
    {
    }
}
