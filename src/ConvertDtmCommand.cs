/*
 * Converts a grayscale heightmap texture of a fixed world into region files, and does so only when
 * running as server. Each pixel becomes a column height from 0 to 255 in an ArrayWithOffset. The
 * area is then walked chunk by chunk: WriteToChunk fills each chunk with the seed block up to
 * those heights, and the chunk is queued in a RegionFileCache that is saved and replaced every
 * four chunk columns.
 */
using System;
using UnityEngine;

public class ConvertDtmCommand : ConsoleCommand {

    private GameManager gameManager;

    public ConvertDtmCommand(GameConsole _console, GameManager _gm) : base(_console) {
        gameManager = _gm;
    }

    public override string[] GetCommands() {
        return new string[] { "convertdtm", string.Empty };
    }

    public override void Execute(string[] _params) {
        if (Network.isServer) {
            // load dtm
            string worldName = "Navezgane";
            Texture2D dtm = Resources.Load("Data/Worlds/" + worldName + "/dtm", typeof(Texture2D)) as Texture2D;
            Color[] pixels = dtm.GetPixels();
            ArrayWithOffset<byte> arrayWithOffset = new ArrayWithOffset<byte>(dtm.width, dtm.height);


            for (int j = 0; j < dtm.width; j++) {
                for (int k = 0; k < dtm.height; k++) {
                    // Unity returns pixels row by row from the bottom, so pixel (j, k) sits at
                    // width*k + j. Grayscale from 0 to 1 is scaled and truncated to a byte, so 0.5
                    // becomes 127.
                    arrayWithOffset[j + arrayWithOffset.MinPos.x, k + arrayWithOffset.MinPos.y] = (byte)(pixels[dtm.width * k + j].grayscale * 255f);                    
                }
            }
            Resources.UnloadAsset(dtm);

            string path = WorldUtils.GetSaveGameRegionDirDefault(worldName);

            RegionFileCache regionFileCache = new RegionFileCache(path, path, 0, true);

            for (int chunkX = arrayWithOffset.MinPos.x; chunkX < arrayWithOffset.MaxPos.x; chunkX += WorldAccess.ChunkBlockXDim) {
                for (int chunkZ = arrayWithOffset.MinPos.y; chunkZ < arrayWithOffset.MaxPos.y; chunkZ += WorldAccess.ChunkBlockZDim) {

                    Chunk chunk = new Chunk();
                    // Shifting right by 4 turns a block coordinate into a chunk index by dividing
                    // by 16, rounding toward negative infinity. WriteToChunk shifts back left to
                    // recover the block offset.
                    chunk.X = chunkX >> 4;
                    chunk.Z = chunkZ >> 4;

                    WriteToChunk(chunk, arrayWithOffset, GameConstants.SeedSource);
                    chunk.ResetStability();
                    chunk.RefreshSunlight();
                    chunk.NeedsLightCalculation = false;
                    regionFileCache.AddChunk(chunk);
         
                }
                // Flushing every four columns limits how many chunks the cache holds at once. The
                // final flush below writes whatever columns remain.
                if (chunkX % (WorldAccess.ChunkBlockXDim * 4) == 0) { //every 4 columns write and clear cache
                    Debug.Log("x=" + chunkX + " saving...");
                    regionFileCache.MakePersistent(null, true);
                    regionFileCache.WaitSaveDone();
                    regionFileCache.Cleanup();
                    regionFileCache = new RegionFileCache(path, path, 0, true);
                }
            }
                regionFileCache.MakePersistent(null, true);
                regionFileCache.WaitSaveDone();
                regionFileCache.Cleanup();
        }
    }

    private void WriteToChunk(Chunk _chunk, ArrayWithOffset<byte> _heightdata, BlockValue _filler) {
        var offsetX = _chunk.X << 4;
        var offsetZ = _chunk.Z << 4;

        for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++) {
            for (int z = 0; z < WorldAccess.ChunkBlockZDim; z++) {
                byte h = _heightdata[x + offsetX, z + offsetZ];
                int bi = ChunkBlockStore.GetWrappedIndex(x, z);
                // The loop runs to h inclusive, so height h fills h+1 blocks, and even height 0
                // places one block.
                for (int y = 0; y <= h; y++) {
                    _chunk.SetBlockRaw(bi, y, _filler);
                }
                _chunk.SetHeight(x, z, h);
                _chunk.TerrainHeight[x, z] = h;
            }
        }
    }

    public override String GetHelp() {
        return string.Empty;
    }
}
