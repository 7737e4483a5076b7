/*
 * Builds a chunk's terrain from 3D noise density. NoiseVolume samples a density every 4 blocks,
 * including one extra edge row, and then trilinearly fills the blocks in between. GenerateTerrain
 * walks each column from the top down: bedrock goes in the two lowest levels, a biome-dependent
 * block where density is from 0 up to 32, the sand block value at 32 or more, and dirt at unfilled
 * levels up to 32. The first level filled from the top becomes the column's height. One density
 * volume is reused, so each call overwrites the previous chunk's values.
 */
using System;
using UnityEngine;

public class TerrainFromPerlinNoise : ITerrainGenerator
{
    /// <summary>
    /// Octave count for m_PerlinNoise only; NoiseVolume sets its own octaves separately.
    /// </summary>
    private const int cTerrainOctaves = 8;
    /// <summary>
    /// Spacing in blocks between computed density samples; TriLerp fills every position in between.
    /// </summary>
    private const int DensityResolutionXZ = 4;
    private const int DensityResolutionY = 4;
    /// <summary>
    /// Serves both as a density threshold (below it the biome rules apply, at or above it the block
    /// is solid) and as a block level for the dirt fill and the biome rules.
    /// </summary>
    private const int WaterLevel = 32;
    private IBiomeProvider m_BiomeProvider;
    private TS_PerlinNoise m_PerlinNoise;
    private NoiseVolume m_ChunkDensityProcessor;

    private BlockValue m_sandBlockValue = new BlockValue(1);
    private BlockValue m_snowBlockValue = new BlockValue(2);
    private BlockValue m_iceBlockValue = new BlockValue(3);
    private BlockValue m_waterBlockValue = new BlockValue(8);
    private BlockValue m_lavaBlockValue = new BlockValue(9);
    private BlockValue m_dirtBlockValue = new BlockValue(80);
    private BlockValue m_grasstBlockValue = new BlockValue(80);
    private BlockValue m_bedrockBlockValue = new BlockValue(626);
    private BlockValue m_testBlockValue = new BlockValue(226);

    public TerrainFromPerlinNoise(World _world, IBiomeProvider _biomeProvider)
    {
        m_BiomeProvider = _biomeProvider;
        // Each dimension is one larger than the chunk so Calc can store samples on the far edge,
        // which TriLerp needs as the upper corners of the last cells.
        m_ChunkDensityProcessor = new NoiseVolume(_world.Seed, WorldAccess.ChunkBlockXDim + 1, WorldAccess.ChunkBlockYDim + 1, WorldAccess.ChunkBlockZDim + 1);
        // Offset 7 keeps this generator's seed apart from NoiseVolume's, which use the seed
        // through seed + 4.
        m_PerlinNoise = new TS_PerlinNoise(_world.Seed + 7);
        m_PerlinNoise.setOctaves(TerrainFromPerlinNoise.cTerrainOctaves);
    }

    #region ITerrainGenerator members

    public void GenerateTerrain(World _world, Chunk c, System.Random _random)
    {
        // Calc must run before TriLerp, because TriLerp rewrites only the non-grid positions from
        // grid values that Calc has just written. The arguments are the chunk's world block
        // origin.
        m_ChunkDensityProcessor.Calc(c.X * WorldAccess.ChunkBlockXDim, c.Z * WorldAccess.ChunkBlockZDim);
        m_ChunkDensityProcessor.TriLerp();

        for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++)
        {
            // Here y runs over the horizontal Z axis and z, below, over the vertical axis; the
            // density is read as [x, vertical, horizontal].
            for (int y = 0; y < WorldAccess.ChunkBlockZDim; y++)
            {
                int _chunkOffset = ChunkBlockStore.GetWrappedIndex(x, y);
                int worldX = c.getBlockWorldPosX(x);
                int worldZ = c.getBlockWorldPosZ(y);
                BiomeDefinition _biome = m_BiomeProvider.GetBiomeAt(worldX, worldZ);
                // A column with no biome is left untouched: no biome id, height or bedrock is
                // written for it.
                if (_biome == null)
                {
                    continue;
                }

                c.SetBlockBiomeId(x, y, _biome.m_Id);

                int _height = -1;
                // _height stays -1 until the first filled level from the top, which then becomes
                // the column's height.
                for (int z = WorldAccess.ChunkBlockYDim - 1; z >= 0; z--)
                {
                    bool _fillUp = false;

                    if (z < 2)
                    {
                        c.SetBlockRaw(_chunkOffset, z, m_bedrockBlockValue);
                        continue;
                    }

                    float _density = m_ChunkDensityProcessor[x, z, y];

                    // Density from 0 up to WaterLevel uses the biome rules. The column height is
                    // passed in so GenerateBelowSea can tell the surface block from deeper ones.
                    if (_density >= 0 && _density < TerrainFromPerlinNoise.WaterLevel)
                    {
                        if (_height == -1)
                        {
                            _height = z;
                            c.SetHeight(x, y, (byte)z);
                            c.TerrainHeight[x, y] = (byte)z;
                        }

                        GenerateBelowSea(_chunkOffset, z, _height, c, _biome);
                        _fillUp = true;
                    }
                    else if (_density >= TerrainFromPerlinNoise.WaterLevel)
                    {
                        if (_height == -1)
                        {
                            _height = z;
                            c.SetHeight(x, y, (byte)z);
                            c.TerrainHeight[x, y] = (byte)z;
                        }

                        GenerateOracle(x, z, y, c, _biome);
                        _fillUp = true;
                    }

                    // Levels with negative density up to WaterLevel become dirt, so nothing is
                    // left open at or below level 32. At exactly level 32 in biome 1 the grass
                    // value is written instead.
                    if (_fillUp == false && z > 0 && z <= TerrainFromPerlinNoise.WaterLevel)
                    {
                        c.SetBlockRaw(_chunkOffset, z, m_dirtBlockValue);

                        if (z == TerrainFromPerlinNoise.WaterLevel && _biome.m_Id == 1)
                        {
                            c.SetBlockRaw(_chunkOffset, z, m_grasstBlockValue);
                        }

                        // The first dirt cell from the top is the column's height.
                        if (_height == -1)
                        {
                            _height = z;
                            c.SetHeight(x, y, (byte)z);
                            c.TerrainHeight[x, y] = (byte)z;
                        }
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Solid band: always the sand block value regardless of biome, at (x, vertical level,
    /// horizontal z).
    /// </summary>
    private void GenerateOracle(int _x, int _z, int _y, Chunk _c, BiomeDefinition _biome)
    {
        _c.SetBlockRaw(_x, _z, _y, m_sandBlockValue);
    }

    private void GenerateBelowSea(int _x, int _z, int _y, Chunk _c, BiomeDefinition _biome)
    {
        // _x is the column's block offset, _z the vertical level and _y the column height, so
        // delta is the depth below the surface (0 at the top). Example for biome 2, 4 or 9 with
        // height 40: level 30 is water because the 28..34 test wins first, level 40 is snow, level
        // 20 (delta 20) is ice and level 5 (delta 35) is sand.
        int delta = _y - _z;
        switch (_biome.m_Id)
        {
            case 2:
            case 4:
            case 9:
                if (_z >= 28 && _z <= 34)
                {
                    _c.SetBlockRaw(_x, _z, m_waterBlockValue);
                }
                else if (delta == 0 && _z > TerrainFromPerlinNoise.WaterLevel && _z < 128)
                {
                    _c.SetBlockRaw(_x, _z, m_snowBlockValue);
                }
                else if (delta == 0 && _z >= 128)
                {
                    _c.SetBlockRaw(_x, _z, m_lavaBlockValue);
                }
                else if (delta > TerrainFromPerlinNoise.WaterLevel)
                {
                    _c.SetBlockRaw(_x, _z, m_sandBlockValue);
                }
                else
                {
                    _c.SetBlockRaw(_x, _z, m_iceBlockValue);
                }
                break;
            case 1:
                if (delta == 0 && _z > TerrainFromPerlinNoise.WaterLevel)
                {
                    _c.SetBlockRaw(_x, _z, m_lavaBlockValue);
                }
                else if (delta > TerrainFromPerlinNoise.WaterLevel)
                {
                    _c.SetBlockRaw(_x, _z, m_sandBlockValue);
                }
                else
                {
                    _c.SetBlockRaw(_x, _z, m_iceBlockValue);
                }
                break;
            case 5:
                // Biome 5: the top nine levels (delta 0 to 8) are water and anything deeper is
                // sand.
                if (delta > 8)
                {
                    _c.SetBlockRaw(_x, _z, m_sandBlockValue);
                }
                else
                {
                    _c.SetBlockRaw(_x, _z, m_waterBlockValue);
                }
                break;
            default:
                // Any other biome id gets the test block value at every level in this band.
                _c.SetBlockRaw(_x, _z, m_testBlockValue);
                break;
        }
    }

    private float CaveDensity(float x, float y, float z)
    {
        return m_PerlinNoise.fBm(x * 0.02f, y * 0.02f, z * 0.02f);
    }

    /// <summary>
    /// Holds one chunk's density in a flat array indexed x*m_xd*m_yd + y*m_xd + z, with y vertical.
    /// Calc, TriLerp and the indexer all use this formula, so a change must be made in all three.
    /// </summary>
    private class NoiseVolume
    {
        private float[] m_density;
        private int m_xd;
        private int m_yd;
        private int m_zd;

        private TS_PerlinNoise noiseGen1;
        private TS_PerlinNoise noiseGen2;
        private TS_PerlinNoise noiseGen3;
        private TS_PerlinNoise m_Island;
        private TS_PerlinNoise m_Volcano;

        public NoiseVolume(int _seed, int _xd, int _yd, int _zd)
        {
            m_xd = _xd;
            m_yd = _yd;
            m_zd = _zd;
            m_density = new float[m_xd * m_yd * m_zd];

            // Five generators on seeds _seed to _seed + 4, so each noise field gets a distinct
            // seed.
            const int octaves = 8;
            noiseGen1 = new TS_PerlinNoise(_seed);
            noiseGen1.setOctaves(octaves);
            noiseGen2 = new TS_PerlinNoise(_seed + 1);
            noiseGen2.setOctaves(octaves);
            noiseGen3 = new TS_PerlinNoise(_seed + 2);
            noiseGen3.setOctaves(octaves);
            m_Island = new TS_PerlinNoise(_seed + 3);
            m_Island.setOctaves(octaves);
            m_Volcano = new TS_PerlinNoise(_seed + 4);
            m_Volcano.setOctaves(octaves);
        }

        public void Calc(int _worldX, int _worldZ)
        {
            // <= also samples the far edge; for a 16-block dimension the samples fall at 0, 4, 8,
            // 12 and 16.
            for (int x = 0; x <= WorldAccess.ChunkBlockXDim; x += DensityResolutionXZ)
            {
                for (int z = 0; z <= WorldAccess.ChunkBlockZDim; z += DensityResolutionXZ)
                {
                    for (int y = 0; y <= WorldAccess.ChunkBlockYDim; y += DensityResolutionY)
                    {
                        int xWorld = _worldX + x;
                        int zWorld = _worldZ + z;

                        // These three depend only on world x and z, so they give the same values
                        // for every y in the column.
                        float n1 = noise1(xWorld, zWorld);
                        float n2 = noise2(xWorld, zWorld);
                        float n3 = noise3(xWorld, zWorld);

                        // center is constant, so c is the same for every sample and chunk. volcano
                        // is IslandDensity weighted by c, and island is VolcanoTerrainGen weighted
                        // by 1 - c.
                        Vector2 center = new Vector2(1 - 0.25f, 1 - 0.35f);
                        float c = TeraMath.clamp(1 - center.magnitude * 3);

                        float volcano = IslandDensity(xWorld, y, zWorld) * c;
                        float island = VolcanoTerrainGen(xWorld, y, zWorld) * (1 - c);

                        int scaleForFlatLand = (int)(WorldAccess.ChunkBlockYDim * 0.1f);
                        // Both operands are ints, so the quotient is truncated before clamping.
                        // With a Y dimension of 256 the scale is 25: y = 0 gives 9, y = 215 gives
                        // 1, and every y from 216 to 256 gives 0.
                        float dampLower = TeraMath.clamp((WorldAccess.ChunkBlockYDim - 16 - y) / scaleForFlatLand);

                        // Density is minus the height plus the scaled noise, so it falls as y
                        // rises. Example: y = 40, n1 = 0.5, both clamp factors 1, volcano and
                        // island 0 and dampLower 1 gives -40 + 48 = 8, inside the band handled by
                        // the biome rules.
                        m_density[x * m_xd * m_yd + y * m_xd + z] = -y + ((32 + (n1 * 32)) * TeraMath.clamp(n3 + 0.25f) * TeraMath.clamp(n2 + 0.25f) + volcano * 1024 + island * 128) * dampLower;
                    }
                }
            }
        }

        public void TriLerp()
        {
            for (int x = 0; x < WorldAccess.ChunkBlockXDim; x++)
            {
                for (int y = 0; y < WorldAccess.ChunkBlockYDim; y++)
                {
                    for (int z = 0; z < WorldAccess.ChunkBlockZDim; z++)
                    {
                        // Grid samples written by Calc are kept; every other position is
                        // interpolated from the eight corners of its cell.
                        if (x % DensityResolutionXZ != 0 || y % DensityResolutionY != 0 || z % DensityResolutionXZ != 0)
                        {
                            // Rounds down to the cell's lower corner, for example 6 becomes 4, so
                            // the cell spans x1 to x1 + 4 on each axis.
                            int x1 = (x / DensityResolutionXZ) * DensityResolutionXZ;
                            int y1 = (y / DensityResolutionY) * DensityResolutionY;
                            int z1 = (z / DensityResolutionXZ) * DensityResolutionXZ;
                            m_density[x * m_xd * m_yd + y * m_xd + z] = TeraMath.triLerp(x, y, z,
                                m_density[x1 * m_xd * m_yd + y1 * m_xd + z1],
                                m_density[x1 * m_xd * m_yd + (DensityResolutionY + y1) * m_xd + z1],
                                m_density[x1 * m_xd * m_yd + y1 * m_xd + z1 + DensityResolutionXZ],
                                m_density[x1 * m_xd * m_yd + (y1 + DensityResolutionY) * m_xd + z1 + DensityResolutionXZ],
                                m_density[(DensityResolutionXZ + x1) * m_xd * m_yd + y1 * m_xd + z1],
                                m_density[(DensityResolutionXZ + x1) * m_xd * m_yd + (y1 + DensityResolutionY) * m_xd + z1],
                                m_density[(DensityResolutionXZ + x1) * m_xd * m_yd + y1 * m_xd + z1 + DensityResolutionXZ],
                                m_density[(DensityResolutionXZ + x1) * m_xd * m_yd + (y1 + DensityResolutionY) * m_xd + z1 + DensityResolutionXZ],
                                x1, DensityResolutionXZ + x1, y1, DensityResolutionY + y1, z1, z1 + DensityResolutionXZ);
                        }
                    }
                }
            }
        }

        public float this[int _x, int _y, int _z]
        {
            // Arguments are (x, vertical, horizontal z), in the same layout Calc writes.
            get { return m_density[_x * m_xd * m_yd + _y * m_xd + _z]; }
            set { m_density[_x * m_xd * m_yd + _y * m_xd + _z] = value; }
        }

        protected float noise1(float _x, float _z)
        {
            // (v + 1) / 2 maps -1 to 0 and 1 to 1 before clamping; a frequency of 0.004 makes one
            // noise unit span 250 blocks.
            return TeraMath.clamp((noiseGen1.fBm(0.004f * _x, 0, 0.004f * _z) + 1) / 2);
        }

        protected float noise2(float _x, float _z)
        {
            // A very low frequency, about 1111 blocks per noise unit, multiplied by 8 before
            // clamping.
            return TeraMath.clamp(noiseGen2.fBm(0.0009f * _x, 0, 0.0009f * _z) * 8);
        }

        protected float noise3(float _x, float _z)
        {
            // Example: fBm of -0.25 gives sqrt 0.5, minus 0.1 is 0.4, times 7 is 2.8 before
            // clamping. The absolute value makes the sign irrelevant.
            return TeraMath.clamp((Mathf.Sqrt(Math.Abs(noiseGen3.fBm(0.0008f * _x, 0, 0.0008f * _z))) - 0.1f) * 7);
        }

        protected float IslandDensity(float x, float y, float z)
        {
            // The vertical frequency is half the horizontal one, so the field stretches twice as
            // far in y; negative results are floored to 0.
            float s = x * 0.002f; //frequency
            float ss = y * 0.001f; //frequency
            float sss = z * 0.002f; //frequency

            float d = m_Island.fBm(s, ss, sss);
            return d > 0 ? d : 0;
        }

        protected float VolcanoTerrainGen(float x, float y, float z)
        {
            float s = x * 0.008f; //frequency
            float ss = y * 0.006f; //frequency
            float sss = z * 0.008f; //frequency

            // Subtracting 0.1 before flooring means only fBm above 0.1 contributes: 0.3 gives 0.2,
            // and 0.05 gives 0.
            float d = m_Volcano.fBm(s, ss, sss) - 0.1f;
            return d > 0 ? d : 0;
        }
    }
}
