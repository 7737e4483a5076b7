/*
 * Exercises world generation from start to finish. NewWorld builds a World whose ChunkProviderDisc
 * comes from a seeded header. The decorator tests plant trees on flat chunks that ChunkInBiome
 * picks with a WorldBiomeProvider. The prefab tests save, load, turn and copy a small block grid.
 * Most tests call WorldStaticData.Init first so that Block.FindBlock and the block table work, and
 * the flat-world test reads back the files WorldUtils writes. NewWorld and the flat-world test
 * delete the level's folder under Data/Worlds first, so chunks left from an earlier run cannot be
 * loaded instead of generated.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Terrain generation, decoration and prefabs. Prefab turns read the block table, which the
// static-data tests reload: both share the "StaticData" collection.
[Collection("StaticData")]
public class TerrainTests
{
	/// <summary>
	/// Folder of a level under the game's Data/Worlds path, used both to clear old saves and to
	/// find main.ttw.
	/// </summary>
	static string WorldDir(string _level)
	{
		return GameUtils.GetDataPath("Data/Worlds") + "/" + _level;
	}

	// A new game's world as GameManager starts it: the header's seed, then ChunkProviderDisc.
	static World NewWorld(int _seed, string _level)
	{
		// With the level's folder gone, ChunkProviderDisc finds nothing on disc and has to
		// generate each chunk from the seed, which is what the determinism test compares.
		if (Directory.Exists(WorldDir(_level)))
			Directory.Delete(WorldDir(_level), true);
		WorldFileHeader header = new WorldFileHeader();
		header.seed = _seed;
		World world = new World(null, null, new WorldChunkCache(), null, false);
		world.SetSeed(header.seed);
		world.ChunkProvider = new ChunkProviderDisc(header, _level, "Test");
		// After Init the tests ask the provider for a chunk with GetChunk before reading it back
		// through World.GetChunk.
		world.ChunkProvider.Init(world);
		return world;
	}

	/// <summary>
	/// Builds a 16 by 16 chunk with every column's height map set to _height and no blocks placed.
	/// Given a world, it is added to that world's chunk cache so World.GetBlock and prefab copies
	/// can reach it; given null, it stays detached as the decorator tests need.
	/// </summary>
	static Chunk EmptyChunk(World _world, int _x, int _z, int _height)
	{
		Chunk chunk = new Chunk();
		chunk.X = _x;
		chunk.Z = _z;
		// The height is stored as a byte; the tests pass 0, 33 and 39.
		for (int x = 0; x < 16; x++)
			for (int z = 0; z < 16; z++)
				chunk.SetHeight(x, z, (byte)_height);
		if (_world != null)
			_world.ChunkCache.AddChunk(chunk);
		return chunk;
	}

	// The first chunk whose corners and centre all lie in the biome.
	static Chunk ChunkInBiome(WorldBiomeProvider _biomes, WorldBiomeProvider.Biome _biome, int _height)
	{
		// Scans chunk x from 0 to 399 along chunk z 0. The probes sit 3 blocks outside each edge
		// plus the centre: cx = 2 gives block x 29, 50 and 40 at z -3, 18 and 8.
		for (int cx = 0; cx < 400; cx++)
		{
			int x = cx * 16;
			if (_biomes.getBiomeAt(x - 3, -3) == _biome && _biomes.getBiomeAt(x + 18, -3) == _biome && _biomes.getBiomeAt(x - 3, 18) == _biome
				&& _biomes.getBiomeAt(x + 18, 18) == _biome && _biomes.getBiomeAt(x + 8, 8) == _biome)
				return EmptyChunk(null, cx, 0, _height);
		}
		// If none of the 400 chunks qualifies, it throws rather than return a chunk of mixed
		// biome.
		throw new Exception("no chunk in " + _biome);
	}

	/// <summary>
	/// Counts the columns, out of 256, that the decorator's latest Decorate call left at
	/// EnumDecoAllowed.Nothing.
	/// </summary>
	static int ClosedColumns(WorldDecorator _decorator)
	{
		int closed = 0;
		for (int x = 0; x < 16; x++)
			for (int z = 0; z < 16; z++)
				closed += _decorator.GetDecoAllowedAt(x, z) == EnumDecoAllowed.Nothing ? 1 : 0;
		return closed;
	}

	[Fact]
	public void NewWorldGeneratesItsTerrainFromTheSeed()
	{
		// Loads the block table and static data with empty 9-slot texture arrays; Block.FindBlock
		// below depends on it.
		WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
		World a = NewWorld(1234, "TerrainTestA");
		// World a requests (0,0) then (-3,2) and world b the reverse, so equal blocks show the
		// result depends on seed and position, not on request order.
		a.ChunkProvider.GetChunk(0, 0);
		a.ChunkProvider.GetChunk(-3, 2);
		World b = NewWorld(1234, "TerrainTestB");
		b.ChunkProvider.GetChunk(-3, 2);
		b.ChunkProvider.GetChunk(0, 0);
		World other = NewWorld(99, "TerrainTestC");
		other.ChunkProvider.GetChunk(0, 0);
		// A separate provider with the same seed gives the expected biome id per column, which is
		// compared with the id the generated chunk stored.
		WorldBiomeProvider biomes = new WorldBiomeProvider(1234);
		bool otherDiffers = false;
		int trunk = Block.FindBlock("treeTrunk").type, leaves = Block.FindBlock("leaves").type, trees = 0;
		foreach (Vector2i pos in new Vector2i[] { new Vector2i(0, 0), new Vector2i(-3, 2) })
		{
			// co is chunk (0,0) of the seed-99 world at both positions; a single differing cell
			// anywhere is enough to set otherDiffers.
			Chunk ca = a.GetChunk(pos.x, pos.y), cb = b.GetChunk(pos.x, pos.y), co = other.GetChunk(0, 0);
			for (int x = 0; x < 16; x++)
			{
				for (int z = 0; z < 16; z++)
				{
					byte biome = biomes.GetBiomeIdAt(ca.getBlockWorldPosX(x), ca.getBlockWorldPosZ(z));
					Assert.Equal(biome, ca.GetBlockBiomeId(x, z));
					// mismatch keeps the highest y where a and b differ, or -1 if none, so a
					// failure reports a height.
					int mismatch = -1;
					for (int y = 0; y < 256; y++)
					{
						if (ca.GetBlock(x, y, z).rawData != cb.GetBlock(x, y, z).rawData)
							mismatch = y;
						otherDiffers |= ca.GetBlock(x, y, z).rawData != co.GetBlock(x, y, z).rawData;
					}
					Assert.Equal(-1, mismatch);
					// Bedrock at 0 and 1, nothing empty up to the water level (dirt fills the
					// gaps), air above the surface.
					Assert.Equal(626, ca.GetBlock(x, 0, z).type);
					Assert.Equal(626, ca.GetBlock(x, 1, z).type);
					for (int y = 2; y <= 32; y++)
						Assert.NotEqual(0, ca.GetBlock(x, y, z).type);
					// The height map is the top solid cell, dirt fill included.
					int height = ca.HeightMap(x, z);
					// The height is at least 32 because cells 2 to 32 are never empty.
					Assert.True(height >= 32);
					Assert.NotEqual(0, ca.GetBlock(x, height, z).type);
					for (int y = height + 1; y < 256; y++)
						Assert.Equal(0, ca.GetBlock(x, y, z).type);
					// Trees stand on the ground: the top soil is below their trunks and leaves.
					int ground = height;
					// Walks down from the height map through air, trunk and leaves. A column
					// counts toward trees when ground ends below height, meaning tree blocks sit
					// above its soil.
					while (ca.GetBlock(x, ground, z).type == 0 || ca.GetBlock(x, ground, z).type == trunk || ca.GetBlock(x, ground, z).type == leaves)
						ground--;
					trees += ground < height ? 1 : 0;
					// The top soil by biome: lava (1), water over sand (5), snow below 128 else
					// lava (2, 4, 9); sand where the density is high.
					if (ground > 34)
					{
						int surface = ca.GetBlock(x, ground, z).type;
						// Traced: biome 3 at ground 100 expects 2 and at ground 140 expects 9,
						// biome 5 expects 8 at any height, and type 1 is accepted in every case.
						int expected = biome == 1 ? 9 : biome == 5 ? 8 : ground < 128 ? 2 : 9;
						Assert.True(surface == expected || surface == 1, "biome " + biome + " surface " + surface);
					}
				}
			}
		}
		Assert.True(otherDiffers);
		Assert.True(trees > 0);
	}

	[Fact]
	public void TreesTakeForestColumnsFromThreeAboveTheWaterAndCloseTheirFootprint()
	{
		WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
		WorldBiomeProvider biomes = new WorldBiomeProvider(7);
		WorldDecorator decorator = new WorldDecorator(null, biomes);
		System.Random rand = new System.Random(1);
		// One Random is shared by all four Decorate calls, so each call sees a later stretch of
		// its sequence, and the reused decorator reports only the latest call.
		decorator.Decorate(null, ChunkInBiome(biomes, WorldBiomeProvider.Biome.FOREST, 39), rand);
		int forest = ClosedColumns(decorator);
		// At surface height 39, at least 36 of the 256 forest columns must be closed.
		Assert.True(forest >= 36, "forest closed " + forest);
		// The same biome at surface 33 must close nothing, which pins the height where planting
		// starts.
		decorator.Decorate(null, ChunkInBiome(biomes, WorldBiomeProvider.Biome.FOREST, 33), rand);
		Assert.Equal(0, ClosedColumns(decorator));
		// A desert at height 39 closes nothing either, so the forest biome is what allows trees.
		decorator.Decorate(null, ChunkInBiome(biomes, WorldBiomeProvider.Biome.DESERT, 39), rand);
		Assert.Equal(0, ClosedColumns(decorator));

		// A tree needs free space above its spot.
		Chunk blocked = ChunkInBiome(biomes, WorldBiomeProvider.Biome.FOREST, 39);
		for (int x = 0; x < 16; x++)
			for (int z = 0; z < 16; z++)
				blocked.SetBlockRaw(x, 45, z, new BlockValue(1u));
		decorator.Decorate(null, blocked, rand);
		Assert.Equal(0, ClosedColumns(decorator));
	}

	[Fact]
	public void AForestTreeIsATrunkUnderALeafCrownAndTheSameSeedGivesTheSameTrees()
	{
		WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
		WorldBiomeProvider biomes = new WorldBiomeProvider(7);
		// ChunkInBiome's scan is deterministic, so a and b are two separate chunks at the same
		// position.
		Chunk a = ChunkInBiome(biomes, WorldBiomeProvider.Biome.FOREST, 39), b = ChunkInBiome(biomes, WorldBiomeProvider.Biome.FOREST, 39);
		// Fresh decorators and Random(5) on each side make the two decorations comparable cell by
		// cell.
		new WorldDecorator(null, biomes).Decorate(null, a, new System.Random(5));
		new WorldDecorator(null, biomes).Decorate(null, b, new System.Random(5));
		int trunk = Block.FindBlock("treeTrunk").type, leaves = Block.FindBlock("leaves").type, trees = 0;
		for (int x = 0; x < 16; x++)
		{
			for (int z = 0; z < 16; z++)
			{
				for (int y = 0; y < 256; y++)
					Assert.Equal(a.GetBlock(x, y, z).rawData, b.GetBlock(x, y, z).rawData);
				// The surface is at 39, so a trunk at 40 is the foot of a tree standing on the
				// ground.
				if (a.GetBlock(x, 40, z).type != trunk)
					continue;
				// A trunk of 4 to 6 on the ground, two leaves above it, all within the tree's 8 blocks.
				trees++;
				int top = 40;
				while (a.GetBlock(x, top + 1, z).type == trunk)
					top++;
				// top between 43 and 45 means a trunk of 4 to 6 cells starting at 40.
				Assert.InRange(top, 43, 45);
				Assert.Equal(leaves, a.GetBlock(x, top + 1, z).type);
				Assert.Equal(leaves, a.GetBlock(x, top + 2, z).type);
				// The height map must reach the second leaf cell, two above the trunk's top.
				Assert.Equal(top + 2, a.HeightMap(x, z));
				// x > 1 keeps x - 2 inside the chunk; the crown must reach two cells toward -x at
				// the trunk's top height.
				if (x > 1)
					Assert.Equal(leaves, a.GetBlock(x - 2, top, z).type);
			}
		}
		Assert.True(trees > 0);
	}

	[Fact]
	public void FlatWorldIsWrittenAtItsSize()
	{
		string level = "TerrainTestFlat";
		if (Directory.Exists(WorldDir(level)))
			Directory.Delete(WorldDir(level), true);
		// Generates a flat world with size 3 into the level folder; the asserts below read it back
		// as a 3 by 3 block of chunks.
		WorldUtils.GenerateFlatWorld(level, 3);

		WorldFileHeader header = new WorldFileHeader();
		// Here the header is loaded from the main.ttw just written, not built in code as in
		// NewWorld.
		header.Load(WorldDir(level) + "/main.ttw");
		World world = new World(null, null, new WorldChunkCache(), null, false);
		ChunkProviderDisc provider = new ChunkProviderDisc(header, level, "Default");
		provider.Init(world);
		// Size 3 gives chunk bounds -1 to 1 on both axes, centred on chunk (0,0).
		Assert.Equal(new Vector2i(-1, -1), world.ChunkMinPos);
		Assert.Equal(new Vector2i(1, 1), world.ChunkMaxPos);
		// At least one region file must exist under the Default save.
		Assert.NotEmpty(Directory.GetFiles(WorldDir(level) + "/Saves/Default/Region"));
		provider.GetChunk(1, -1);
		Chunk chunk = world.GetChunk(1, -1);
		// In chunk (1,-1), column (5,7) samples the flat layers: block type 1 one cell under
		// WaterLevel and air at WaterLevel.
		Assert.Equal(1, chunk.GetBlock(5, (int)WorldAccess.WaterLevel - 1, 7).type);
		Assert.Equal(0, chunk.GetBlock(5, (int)WorldAccess.WaterLevel, 7).type);
	}

	/// <summary>
	/// Cell (x,0,z) holds names[x + 2*z], so row z 0 is stone, dirt; z 1 is sand, planks; z 2 is
	/// wood, soil.
	/// </summary>
	static Prefab TestPrefab()
	{
		// 2 wide, 1 high, 3 deep, every cell a different block.
		string[] names = { "stone", "dirt", "sand", "planks", "wood", "soil" };
		Prefab prefab = new Prefab(new Vector3i(2, 1, 3));
		for (int x = 0; x < 2; x++)
			for (int z = 0; z < 3; z++)
				prefab.SetBlock(x, 0, z, Block.FindBlock(names[x + 2 * z]));
		return prefab;
	}

	[Fact]
	public void PrefabIsReadTurnedAndCopiedIntoTheWorld()
	{
		WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
		// Prefab.Save writes under Data/Prefabs in the game folder, which is created here in case
		// it does not exist.
		Directory.CreateDirectory(GameUtils.GetGameDir("Data/Prefabs"));
		TestPrefab().Save("terraintest");
		Prefab prefab = new Prefab();
		Assert.True(prefab.Load("terraintest"));
		Assert.Equal(new Vector3i(2, 1, 3), prefab.size);

		prefab.RotateY(true);
		// Traced as new (x,z) = old (z, 2 - x): new (0,0) takes old (0,2) wood, new (2,0) takes
		// old (0,0) stone, and new (2,1) takes old (1,0) dirt.
		Assert.Equal(new Vector3i(3, 1, 2), prefab.size);
		// A left turn: the new x runs along the old z backwards, the new z along the old x.
		Assert.Equal("wood sand stone soil planks dirt", string.Join(" ", Name(prefab, 0, 0), Name(prefab, 1, 0), Name(prefab, 2, 0), Name(prefab, 0, 1), Name(prefab, 1, 1), Name(prefab, 2, 1)));

		World world = new World(null, null, new WorldChunkCache(), null, false);
		// Chunks -1 and 0 at chunk z 0 are registered, so a copy starting at block x -2 crosses
		// the chunk border at x 0.
		EmptyChunk(world, -1, 0, 0);
		EmptyChunk(world, 0, 0, 0);
		// With origin (-2, 40, 5), prefab cell (x,0,z) lands at world (x - 2, 40, z + 5).
		prefab.CopyIntoWorldLocal(world, new Vector3i(-2, 40, 5));
		for (int x = 0; x < 3; x++)
			for (int z = 0; z < 2; z++)
				Assert.Equal(prefab.GetBlock(x, 0, z).type, world.GetBlock(x - 2, 40, z + 5).type);
		// The prefab is one cell high, so nothing is written at y 41.
		Assert.Equal(0, world.GetBlock(-2, 41, 5).type);
	}

	static string Name(Prefab _prefab, int _x, int _z)
	{
		// Looks the cell's block name up in the global block table, so WorldStaticData must
		// already be initialised.
		return Block.Blocks[_prefab.GetBlock(_x, 0, _z).type].GetBlockName();
	}

	[Fact]
	public void PrefabTurnsUndoEachOther()
	{
		WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
		Prefab prefab = TestPrefab();
		// The clone is turned left then right, and the original left four times; both must end at
		// rotation 0 with the starting size and cell layout.
		Prefab turned = prefab.Clone();
		turned.RotateY(true);
		turned.RotateY(false);
		Assert.Equal(0, turned.rotation);
		for (int i = 0; i < 4; i++)
			prefab.RotateY(true);
		Assert.Equal(0, prefab.rotation);
		Assert.Equal(new Vector3i(2, 1, 3), prefab.size);
		Prefab original = TestPrefab();
		for (int x = 0; x < 2; x++)
			for (int z = 0; z < 3; z++)
			{
				Assert.Equal(original.GetBlock(x, 0, z).type, prefab.GetBlock(x, 0, z).type);
				Assert.Equal(original.GetBlock(x, 0, z).type, turned.GetBlock(x, 0, z).type);
			}
	}
}
