using System;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class TS_FloraGenerator {
	private string sLevelSeed;
	private WorldBiomeProvider biomeProvider;
	
	// Holds a reference to the world seed and the biome provider.
	public TS_FloraGenerator(string sSeed, WorldBiomeProvider biomeProvider){
		this.sLevelSeed = sSeed;
		this.biomeProvider = biomeProvider;
	}
	
	// Generates the flora of a chunk.
	public void processChunk(Chunk c){
		// ^ binds looser than + and *, so this is hash ^ (cx + 39*(cz + 39*cy)). The same seed and
		// chunk always give the same flora.
		System.Random random = new System.Random(sLevelSeed.GetHashCode() ^ c.X + 39 * (c.Z + 39 * c.Y));

        // Go through the chunk column by column (x/z), ordered by height 
        for (int h = 0; h < 255; h++)
        {
            for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++)
            {
                for (int z = 0; z < WorldAccess.ChunkBlockZDim; z++)
                {
                    createCactus(c, x, h, z, random);
                }
            }
        }
	}
	
	private void createTree(Chunk c, int x, int height, int z, System.Random random)
	{
        
	}

    private void createCactus(Chunk c, int x, int height, int z, System.Random random)
    {
        
    }
}
