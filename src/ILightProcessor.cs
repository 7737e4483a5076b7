/// <summary>
/// Lights chunks: whole-chunk lighting, sunlight generation, spreading or removing light from a
/// local block, and refreshing light at local positions.
/// </summary>
public interface ILightProcessor {
    void LightChunk(Chunk _chunk);
    void GenerateSunlight(Chunk chunk, bool bSpreadLight);
    void SpreadLight(Chunk c, int blockX, int blockY, int blockZ, byte lightValue, Chunk.LIGHT_TYPE type);
    void UnspreadLight(Chunk c, int x, int y, int z, byte lightValue, Chunk.LIGHT_TYPE type);
    void RefreshSunlightAtLocalPos(Chunk c, int x, int y, bool bSpreadLight, bool refreshSunlight);
    byte RefreshLightAtLocalPos(Chunk c, int x, int y, int z, Chunk.LIGHT_TYPE type);
}
