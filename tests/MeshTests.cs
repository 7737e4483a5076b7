/*
 * Checks how blocks placed in a small test world become per-layer meshes, how block shapes place,
 * turn and bound their geometry, and how textures are found in the atlas. It also checks that
 * rays, collision meshes, icons and previews use the same shapes. Every test calls NewWorld, which
 * loads the block tables and fills a chunk cache around chunk (0,0). Blocks are then placed
 * through Set and the chunk is meshed by Rebuild, or a shape is rendered straight into MeshBuilder
 * arrays. The helper assertions compare counts of vertices, indices, uvs and colours, outward
 * winding, and boxes within 1e-4.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Chunk meshes, block shapes and the atlas, on the blocks of the data files. Block tables are
// static: these tests share the "StaticData" collection.
[Collection("StaticData")]
public class MeshTests
{
	/// <summary>
	/// Loads the static block data with its first argument false, where the icon test passes true.
	/// It then builds a world whose cache holds chunks x -1 to 2 and z -1 to 1, twelve in all, so
	/// chunk (0,0) has neighbours on every side and a cell such as x=16 has a chunk to land in.
	/// </summary>
	static World NewWorld()
	{
		WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
		World world = new World(null, null, new WorldChunkCache(), null, false);
		for (int x = -1; x <= 2; x++)
		{
			for (int z = -1; z <= 1; z++)
			{
				// Each chunk starts empty and is keyed by its X and Z; chunk (0,0) covers world x
				// and z 0 to 15, so the stones at x=16 below sit in chunk (1,0).
				Chunk chunk = new Chunk();
				chunk.X = x;
				chunk.Z = z;
				world.ChunkCache.AddChunk(chunk);
			}
		}
		return world;
	}

	static BlockValue B(string _name)
	{
		// Looks a block up by its data-file name; the value's type field is what indexes
		// Block.Blocks.
		return Block.FindBlock(_name);
	}

	static void Set(World _world, int _x, int _y, int _z, BlockValue _bv)
	{
		// Goes through World.SetBlock with world coordinates, so the world picks the chunk that
		// holds the cell.
		_world.SetBlock(new Vector3i(_x, _y, _z), _bv, false, false);
	}

	// The chunk at (0,0) meshed as ChunkManager's regeneration does it, sun lit from above.
	static MeshBuilder[] Rebuild(World _world)
	{
		// Sunlight of every cached chunk is refreshed first, so the light values read around chunk
		// (0,0) are set before meshing.
		foreach (Chunk c in _world.ChunkCache.GetChunkArray())
		{
			c.RefreshSunlight();
		}
		Chunk chunk = _world.GetChunk(0, 0);
		// The builder fills the chunk's own MeshBuilder array, one builder per atlas layer, and
		// that same array is returned.
		new ChunkMeshBuilder(_world).RebuildChunkMeshes(chunk, chunk.GetMeshes());
		return chunk.GetMeshes();
	}

	/// <summary>
	/// A MeshBuilder keeps parallel lists: uvs and colours need one entry per vertex, and Triangles
	/// holds three vertex indices per triangle, so 12 triangles mean 36 entries.
	/// </summary>
	static void AssertCount(MeshBuilder _m, int _vertices, int _triangles)
	{
		Assert.Equal(_vertices, _m.Vertices.Count);
		Assert.Equal(_triangles * 3, _m.Triangles.Count);
		Assert.Equal(_vertices, _m.Uvs.Count);
		Assert.Equal(_vertices, _m.Colors.Count);
	}

	// Every triangle's front (clockwise, as the engine draws it) and every normal face away from _centre.
	static void AssertFacesOut(MeshBuilder _m, Vector3 _centre)
	{
		// Steps one triangle at a time through the index list. The cross product of two edges from
		// a gives the facing its winding implies, and it must point the same way as the vector
		// from _centre to the triangle's middle. Only the normal of each triangle's first vertex
		// is checked.
		for (int i = 0; i < _m.Triangles.Count; i += 3)
		{
			Vector3 a = _m.Vertices[_m.Triangles[i]], b = _m.Vertices[_m.Triangles[i + 1]], c = _m.Vertices[_m.Triangles[i + 2]];
			Vector3 mid = (a + b + c) / 3f - _centre;
			Assert.True(Vector3.Dot(Vector3.Cross(b - a, c - a), mid) > 0f);
			Assert.True(Vector3.Dot(_m.Normals[_m.Triangles[i]], mid) > 0f);
		}
	}

	/// <summary>
	/// Tiles form a 16 by 16 grid, each 1/16 = 0.0625 wide, numbered along x first: tile 3 starts
	/// at (0.1875, 0) and tile 16 at (0, 0.0625).
	/// </summary>
	static Rect Tile(int _id)
	{
		return new Rect((_id % 16) / 16f, (_id / 16) / 16f, 0.0625f, 0.0625f);
	}

	/// <summary>
	/// Meshes chunk (0,0) holding a stone, a plant on it, water and a torch, then darkens the cells
	/// above the stone and meshes again.
	/// </summary>
	[Fact]
	public void ChunkBlocksBecomeOneMeshPerAtlasLayerLitByTheirLight()
	{
		World world = NewWorld();
		Set(world, 8, 10, 8, B("stone"));
		Set(world, 8, 11, 8, B("tallGrass"));
		Set(world, 2, 10, 2, B("water"));
		Set(world, 12, 10, 12, B("torch"));
		MeshBuilder[] meshes = Rebuild(world);
		Assert.True(world.GetChunk(0, 0).IsMeshBuilt);
		// One builder per atlas layer; ten layers are named in the atlas test below.
		Assert.Equal(10, meshes.Length);

		// One stone alone: 6 quads on its cell's boundary, facing out, textured by its tile.
		MeshBuilder opaque = meshes[AtlasRegistry.OpaqueIndex];
		// A lone cube shows all six faces, four vertices and two triangles each.
		AssertCount(opaque, 24, 12);
		AssertFacesOut(opaque, new Vector3(8.5f, 10.5f, 8.5f));
		foreach (Vector3 v in opaque.Vertices)
		{
			// Every corner lies on the unit cell from (8,10,8) to (9,11,9), so vertices are in
			// world units with no chunk offset.
			Assert.Contains(v.x, new[] { 8f, 9f });
			Assert.Contains(v.y, new[] { 10f, 11f });
			Assert.Contains(v.z, new[] { 8f, 9f });
		}
		foreach (Vector2 uv in opaque.Uvs)
		{
			// Every face of the stone maps inside tile 1 of the atlas.
			Assert.InRange(uv.x, Tile(1).xMin, Tile(1).xMax);
			Assert.InRange(uv.y, Tile(1).yMin, Tile(1).yMax);
		}
		// Sun 15 all round, stability 0, no block light: (sun/15 * side factor, 0, 1, 0).
		for (int i = 0; i < opaque.Vertices.Count; i++)
		{
			// A normal above 0.5 on one axis picks the face: the top gets the full red value, so
			// its side factor is 1, while the north face is scaled by
			// MeshBuilder.lightFactorNorth.
			if (opaque.Normals[i].y > 0.5f)
			{
				Assert.Equal(new Color(1f, 0f, 1f, 0f), opaque.Colors[i]);
			}
			if (opaque.Normals[i].z > 0.5f)
			{
				Assert.Equal(new Color(MeshBuilder.lightFactorNorth, 0f, 1f, 0f), opaque.Colors[i]);
			}
		}

		// Plants, water and the torch go to their own layers, drawn from the cell they stand in.
		AssertCount(meshes[AtlasRegistry.GrassIndex], 16, 8);
		// The torch gives the alpha-cut layer 8 vertices and 4 triangles; the plant above gives
		// the grass layer 16 and 8.
		AssertCount(meshes[AtlasRegistry.AlphaCutIndex], 8, 4);
		Assert.True(meshes[AtlasRegistry.WaterIndex].Vertices.Count > 0);
		// Water vertices stay within the x range of their cell, 2 to 3, and within the given band
		// of heights around y 10 to 11.
		foreach (Vector3 v in meshes[AtlasRegistry.WaterIndex].Vertices)
		{
			Assert.InRange(v.x, 2f, 3f);
			Assert.InRange(v.y, 9.87f, 10.89f);
		}
		// Nothing placed here uses the terrain layer, so it stays empty.
		Assert.Empty(meshes[AtlasRegistry.TerrainIndex].Vertices);

		// A rebuild replaces the meshes, and darkness above the stone darkens its top.
		for (int x = 0; x < 16; x++)
		{
			for (int z = 0; z < 16; z++)
			{
				// Sun light 0 is written into every column at y=11, the layer directly above the
				// stone's top face.
				world.GetChunk(0, 0).setLight(x, 11, z, 0, Chunk.LIGHT_TYPE.SUN);
			}
		}
		// The mesher is called directly rather than through Rebuild, which would run
		// RefreshSunlight first and recompute the light just zeroed; the same array is passed back
		// in.
		new ChunkMeshBuilder(world).RebuildChunkMeshes(world.GetChunk(0, 0), meshes);
		AssertCount(meshes[AtlasRegistry.OpaqueIndex], 24, 12);
		// These checks read through the opaque reference taken before the rebuild, so they expect
		// the builders held in the array to be refilled in place; the top's red now reads 0 from
		// the dark cell above.
		for (int i = 0; i < opaque.Vertices.Count; i++)
		{
			if (opaque.Normals[i].y > 0.5f)
			{
				Assert.Equal(0f, opaque.Colors[i].r);
			}
		}
	}

	[Fact]
	public void FacesBetweenSolidCubesAreNotDrawn()
	{
		World world = NewWorld();
		Set(world, 8, 10, 8, B("stone"));
		Set(world, 9, 10, 8, B("stone"));
		// Across the chunk border too.
		Set(world, 15, 10, 3, B("stone"));
		Set(world, 16, 10, 3, B("stone"));
		// Leaves let the stone's face show through, but hide their own face against the stone.
		Set(world, 4, 10, 4, B("stone"));
		Set(world, 4, 11, 4, B("leaves"));
		// The bottom layer y=0 is never drawn from below.
		Set(world, 12, 1, 12, B("stone"));
		MeshBuilder[] meshes = Rebuild(world);
		// Opaque faces at four vertices and two triangles each. The touching pair shows 10 of its
		// 12 faces. At the border only the stone at x=15 is in chunk (0,0), and its east face is
		// hidden by the stone at x=16, giving 5. The stone under the leaves keeps all 6, and the
		// stone at y=1 shows 5, without its bottom.
		AssertCount(meshes[AtlasRegistry.OpaqueIndex], 4 * (10 + 5 + 6 + 5), 2 * (10 + 5 + 6 + 5));
		// The leaves show 5 faces, 20 vertices, because their face against the stone is hidden.
		AssertCount(meshes[AtlasRegistry.LeavesIndex], 20, 10);
	}

	[Fact]
	public void BlockFaceFindsItsRectangleInTheAtlasLayers()
	{
		NewWorld();
		string[] names = { "Opaque", "Water", "AlphaCut", "Transparent", "Models", "Grass", "Leaves", "Decals", "Terrain", "ColorCubes" };
		// Layers[0] is the Opaque layer, which is the meshes[0] the shape theory below reads.
		Assert.Equal(names, Array.ConvertAll(AtlasRegistry.Layers, l => l.MeshName));
		Assert.False(AtlasRegistry.Layers[AtlasRegistry.GrassIndex].CastShadows);
		Assert.False(AtlasRegistry.Layers[AtlasRegistry.LeavesIndex].ReceiveShadows);
		Assert.False(AtlasRegistry.Layers[AtlasRegistry.DecalsIndex].CastShadows);
		// Indices 8 and 9, Terrain and ColorCubes, share one texture atlas object.
		Assert.Same(AtlasRegistry.Layers[8].TextureAtlas, AtlasRegistry.Layers[9].TextureAtlas);
		Assert.IsType<TextureAtlasExternalModels>(AtlasRegistry.Layers[AtlasRegistry.ModelsIndex].TextureAtlas);

		// The grass block has a top, a bottom and a side texture.
		BlockValue grass = B("grass");
		Block block = Block.Blocks[grass.type];
		// The grass block picks a tile per face: top 3, bottom 2, and through WorldAccess a side
		// such as east gets 4; Tile(3) is (0.1875, 0, 0.0625, 0.0625).
		Assert.Equal(Tile(3), block.GetUvRect(block.Shape.MeshIndex, BlockFace.Top, Vector3.zero, grass));
		Assert.Equal(Tile(2), block.GetUvRect(block.Shape.MeshIndex, BlockFace.Bottom, Vector3.zero, grass));
		Assert.Equal(Tile(4), WorldAccess.MapBlockToUVRect(grass, BlockFace.East));
		BlockValue corn = B("corn");
		Assert.Equal(AtlasRegistry.GrassIndex, Block.Blocks[corn.type].Shape.MeshIndex);
		// Corn draws on the grass layer; its top maps to tile 16, the first tile of the second
		// row, at (0, 0.0625).
		Assert.Equal(Tile(16), WorldAccess.MapBlockToUVRect(corn, BlockFace.Top));

		// A uv map names only its own textures; the ids between are empty.
		TextureAtlasBlocks atlas = new TextureAtlasBlocks();
		// A map with a single entry of id 2. The mapping array gets the highest id plus one slots,
		// here 3, and id 1, named nowhere, holds the shared Empty value.
		atlas.LoadTextureAtlas(new XmlFile(new TextAsset("<atlas><uv id='2' x='0.5' y='0.25' w='0.25' h='0.25' blockw='2'/></atlas>")), null, null, null);
		Assert.Equal(3, atlas.uvMapping.Length);
		Assert.Same(UVRectWidthHeight.Empty, atlas.uvMapping[1]);
		Assert.Equal(new Rect(0.5f, 0.25f, 0.25f, 0.25f), atlas.uvMapping[2].uv);
		Assert.Equal(2, atlas.uvMapping[2].blockW);

		// Model meshes keep their geometry and boxes through the models file's format.
		MeshBoundsData model = new MeshBoundsData();
		// A stone rendered at (1,1,1) fills the model builder with cube geometry to serialise; its
		// boxes are set by hand afterwards.
		Block.Blocks[B("stone").type].Shape.renderFull(B("stone"), Vector3.one, null, new LightingAround(15, 15, 0), new MeshBuilder[] { model });
		model.BoundingBoxes = new Bounds[] { Box(1f, 1f, 1f, 2f, 2f, 2f) };
		// Serialize and Deserialize share one stream, rewound to 0 between them, so the read must
		// take back every list compared below.
		System.IO.MemoryStream stream = new System.IO.MemoryStream();
		model.Serialize(new System.IO.BinaryWriter(stream));
		stream.Position = 0;
		MeshBoundsData read = new MeshBoundsData();
		read.Deserialize(new System.IO.BinaryReader(stream));
		Assert.Equal(model.Vertices, read.Vertices);
		Assert.Equal(model.Triangles, read.Triangles);
		Assert.Equal(model.Colors, read.Colors);
		Assert.Equal(model.BoundingBoxes, read.BoundingBoxes);
	}

	/// <summary>
	/// Each row gives a shape and the vertex and triangle counts it draws into the first builder; a
	/// cube gives 24 and 12, one quad per face.
	/// </summary>
	public static IEnumerable<object[]> Shapes()
	{
		return new List<object[]>
		{
			new object[] { new BlockShapeCube(), 24, 12 },
			new object[] { new BlockShapeWater(), 48, 24 },
			new object[] { new BlockShapeSloped(), 18, 8 },
			new object[] { new BlockShapeTube(), 80, 32 },
			new object[] { new BlockShapeTubeHalf(), 80, 32 },
			new object[] { new BlockShapeTubeHalfCap(), 112, 48 },
			new object[] { new BlockShapeCone(), 48, 16 },
			new object[] { new BlockShapePyramid(), 16, 6 },
			new object[] { new BlockShapeWedgedCorner(), 12, 4 },
			new object[] { new BlockShapeWedgedCornerFull(), 16, 6 },
			new object[] { new BlockShapeWedgedInnerFull(), 24, 10 },
			new object[] { new BlockShapeBranch(), 80, 32 },
			new object[] { new BlockShapeStairsQuarter(), 48, 24 },
			new object[] { new BlockShapeStairsQuarterFilled(), 48, 24 },
			new object[] { new BlockShapeStairsSixteenth(), 96, 48 },
			new object[] { new BlockShapeBillboardCross(0.2f), 16, 8 },
			new object[] { new BlockShapeBillboardGrass1(), 8, 4 },
			new object[] { new BlockShapeBillboardComplex(), 24, 12 },
			new object[] { new BlockShapeBillboardDiagonal(), 16, 8 },
			new object[] { new BlockShapeBillboardSquare(), 48, 24 },
			new object[] { new BlockShapeBush(), 32, 16 },
			new object[] { new BlockShapeBushDead(), 16, 8 },
			new object[] { new BlockShapeBillboardSingleOnWall(), 8, 4 }
		};
	}

	[Theory]
	[MemberData(nameof(Shapes))]
	public void EachShapeDrawsItsGeometry(BlockShape _shape, int _vertices, int _triangles)
	{
		NewWorld();
		BlockValue stone = B("stone");
		// Init binds the shape to the stone block, the same kind of call Make does with
		// Block.Blocks[1].
		_shape.Init(Block.Blocks[stone.type]);
		// Ten builders, one per layer, so a shape writing to any layer index has a target; only
		// index 0 is checked.
		MeshBuilder[] meshes = new MeshBuilder[10];
		for (int i = 0; i < meshes.Length; i++)
		{
			meshes[i] = new MeshBuilder();
		}
		// Rendered at the origin, with null passed where neighbours would go.
		_shape.renderFull(stone, Vector3.zero, null, new LightingAround(15, 15, 0), meshes);
		AssertCount(meshes[0], _vertices, _triangles);
		// Closed solids face outward from their middle.
		if (_shape is BlockShapeCube && !(_shape is BlockShapeWater) || _shape is BlockShapePyramid || _shape is BlockShapeWedgedInnerFull || _shape is BlockShapeWedgedCornerFull)
		{
			// Only closed solids are checked: cube-derived shapes other than water, the pyramid
			// and the two full wedges. The reference point is inside the cell but off its exact
			// middle.
			AssertFacesOut(meshes[0], new Vector3(0.4f, 0.3f, 0.4f));
		}
	}

	static Bounds Box(float _x0, float _y0, float _z0, float _x1, float _y1, float _z1)
	{
		// Builds bounds from min and max corners; every expected box below is made this way.
		return BoundsUtil.BoundsForMinMax(_x0, _y0, _z0, _x1, _y1, _z1);
	}

	static void AssertNear(Vector3 _expected, Vector3 _actual)
	{
		// Vectors count as equal within 1e-4, and the actual value is the failure message.
		Assert.True((_expected - _actual).magnitude < 1e-4f, _actual.ToString());
	}

	static void AssertBox(Bounds _expected, Bounds _actual)
	{
		// Both corners must match within 1e-4, and the actual box is printed on failure.
		Assert.True((_expected.min - _actual.min).magnitude < 1e-4f && (_expected.max - _actual.max).magnitude < 1e-4f, _actual.ToString());
	}

	static BlockValue Rot(int _rotation)
	{
		// Stone with only its rotation byte changed, for shapes that read the rotation from a
		// block value.
		BlockValue bv = B("stone");
		bv.rotation = (byte)_rotation;
		return bv;
	}

	static T Make<T>() where T : BlockShape, new()
	{
		// Block.Blocks[1] is the block each shape is initialised with here, so NewWorld must have
		// loaded the table first.
		T shape = new T();
		shape.Init(Block.Blocks[1]);
		return shape;
	}

	[Fact]
	public void ShapesTurnWithTheBlocksRotation()
	{
		NewWorld();
		// A quarter at rotation 0 fills the lower half on the z 0 to 0.5 side; rotation 8 moves it
		// to x 0.5 to 1 at full height, still z 0 to 0.5.
		AssertBox(Box(0f, 0f, 0f, 1f, 0.5f, 0.5f), Make<BlockShapeQuarter>().GetBounds(Rot(0))[0]);
		AssertBox(Box(0.5f, 0f, 0f, 1f, 1f, 0.5f), Make<BlockShapeQuarter>().GetBounds(Rot(8))[0]);
		// Rotation 4 puts a half block in the upper half of the cell, and so does rotation 8 for a
		// pyramid.
		AssertBox(Box(0f, 0.5f, 0f, 1f, 1f, 1f), Make<BlockShapeHalf>().GetBounds(Rot(4))[0]);
		AssertBox(Box(0f, 0.5f, 0f, 1f, 1f, 1f), Make<BlockShapePyramid>().GetBounds(Rot(8))[0]);
		// A sixteenth is a quarter-unit cube; rotation 13 places it at x and z 0.125 to 0.375 and
		// y 0.25 to 0.5.
		AssertBox(Box(0.125f, 0.25f, 0.125f, 0.375f, 0.5f, 0.375f), Make<BlockShapeSixteenth>().GetBounds(Rot(13))[0]);
		// The quarter stairs give two boxes: a lower step on the z 0.5 to 1 half and an upper one
		// on the z 0 to 0.5 half.
		Bounds[] stairs = Make<BlockShapeStairsQuarter>().GetBounds(Rot(0));
		AssertBox(Box(0f, 0f, 0.5f, 1f, 0.5f, 1f), stairs[0]);
		AssertBox(Box(0f, 0.5f, 0f, 1f, 1f, 0.5f), stairs[1]);
		Bounds[] steps = Make<BlockShapeStairsSixteenth>().GetBounds(Rot(0));
		for (int k = 0; k < 4; k++)
		{
			// Step k climbs a quarter in both y and z: for k=2 the box runs from (0, 0.5, 0.5) to
			// (1, 0.75, 0.75).
			AssertBox(Box(0f, 0.25f * k, 0.25f * k, 1f, 0.25f * k + 0.25f, 0.25f * k + 0.25f), steps[k]);
		}
		// A quarter turn about y takes the staircase's rising side from north to east.
		steps = Make<BlockShapeStairsSixteenth>().GetBounds(Rot(1));
		// After the turn, the top step k=3 spans all of z at x 0.75 to 1.
		AssertBox(Box(0.75f, 0.75f, 0f, 1f, 1f, 1f), steps[3]);

		// The rendered vertices follow the same turn: an upside-down pyramid lies in the upper half.
		MeshBuilder[] meshes = { new MeshBuilder() };
		// Rendered at (3,4,5) with rotation 8, every vertex must lie between y 4.5 and 5, give or
		// take 1e-4.
		Make<BlockShapePyramid>().renderFull(Rot(8), new Vector3(3f, 4f, 5f), null, new LightingAround(15, 15, 0), meshes);
		foreach (Vector3 v in meshes[0].Vertices)
		{
			Assert.InRange(v.y, 4.5f - 1e-4f, 5f + 1e-4f);
		}

		// Placement cycling and turning.
		Assert.Equal(4, Make<BlockShapePyramid>().Rotate(2));
		Assert.Equal(8, Make<BlockShapePyramid>().Rotate(7));
		Assert.Equal(0, Make<BlockShapePyramid>().Rotate(11));
		Assert.Equal(12, Make<BlockShapeSixteenth>().Rotate(7));
		Assert.Equal(0, Make<BlockShapeSixteenth>().Rotate(13));
		Assert.Equal(1, Make<BlockShapeBushDead>().Rotate(9));
		// RotateY stays within a group of four. With true, a dead bush goes from 1 to 3 and a half
		// block from 0 to 3; with false, a half block goes from 4 to 5.
		Assert.Equal(3, Make<BlockShapeBushDead>().RotateY(true, Rot(1)).rotation);
		Assert.Equal(3, Make<BlockShapeHalf>().RotateY(true, Rot(0)).rotation);
		Assert.Equal(5, Make<BlockShapeHalf>().RotateY(false, Rot(4)).rotation);
	}

	[Fact]
	public void ShapesGiveCollisionBoxesAndStepHeights()
	{
		World world = NewWorld();
		// A block built by hand rather than from the data files, with a half shape and its flags
		// set as written.
		Block slab = new Block();
		slab.Flags = 1 | 2;
		slab.Shape = new BlockShapeHalf();
		slab.Shape.Init(slab);
		List<Bounds> boxes = new List<Bounds>();
		// Bounds offset to cell (3,4,5) with 0.2 added only on top: the half block's top at 0.5
		// becomes 4 + 0.5 + 0.2 = 4.7, while the other sides stay on the cell.
		slab.GetBoundsWithOffset(Rot(0), 3, 4, 5, 0.2f, boxes);
		AssertBox(Box(3f, 4f, 5f, 4f, 4.7f, 6f), Assert.Single(boxes));
		Assert.Equal(0.5f, slab.GetStepHeightOnFace(Rot(0), BlockFace.North));
		// Jump faces are the sides whose step height is above the given height: 0.5 is above 0.3,
		// so all four sides need a jump, and it is not above 0.5, so none do.
		Assert.Equal(BlockFaceFlag.North | BlockFaceFlag.West | BlockFaceFlag.South | BlockFaceFlag.East, slab.GetJumpFaces(Rot(0), 0.3f));
		Assert.Equal(BlockFaceFlag.None, slab.GetJumpFaces(Rot(0), 0.5f));
		Assert.True(slab.IsBlockedOnFace(Rot(0), BlockFace.North));

		// A slope is low on one side; its boxes step up toward the tall side.
		BlockShapeSloped slope = Make<BlockShapeSloped>();
		// At rotation 0 only the south side needs a jump, even at height 0.
		Assert.Equal(BlockFaceFlag.South, slope.JumpFaces(Rot(0), 0f));
		// The slope's two boxes are a low wide one, 0.3 high and 0.7 across in x, and a tall
		// narrow one, 0.7 high and 0.3 across.
		Bounds[] bounds = slope.GetBounds(Rot(0));
		AssertBox(Box(0f, 0f, 0f, 0.7f, 0.3f, 1f), bounds[0]);
		AssertBox(Box(0f, 0f, 0f, 0.3f, 0.7f, 1f), bounds[1]);
		// Turned round, the boxes hug the other side and stay inside the cell.
		bounds = slope.GetBounds(Rot(2));
		// Rotation 2 mirrors them in x: the low box runs from 0.3 to 1 and the tall one from 0.7
		// to 1.
		AssertBox(Box(0.3f, 0f, 0f, 1f, 0.3f, 1f), bounds[0]);
		AssertBox(Box(0.7f, 0f, 0f, 1f, 0.7f, 1f), bounds[1]);

		// The collision mesh of the blocks around a point, here across a chunk border.
		Set(world, 16, 10, 8, B("stone"));
		// The stone at x=16 sits in chunk (1,0). The collision mesh built around (16.5,10.5,8.5)
		// holds that one cube, 24 vertices and 36 indices, and its bounds are centred on the
		// origin, so its vertices are placed relative to the given point.
		Mesh collision = WorldUtils.BuildCollisionMesh(world, new Vector3(16.5f, 10.5f, 8.5f), 1, 0f, null).GetComponent<MeshCollider>().sharedMesh;
		Assert.Equal(24, collision.vertexCount);
		Assert.Equal(36, collision.triangles.Length);
		AssertBox(Box(-0.5f, -0.5f, -0.5f, 0.5f, 0.5f, 0.5f), collision.bounds);

		// Solid cubes carry, air and water don't; plants and water never block.
		Assert.True(Block.Blocks[B("stone").type].Shape.IsSolidCube);
		// Block type 0 has a shape that is not solid.
		Assert.False(Block.Blocks[0].Shape.IsSolid);
		Assert.False(Block.Blocks[B("water").type].Shape.IsSolidCube);
		Assert.False(Block.Blocks[B("tallGrass").type].Shape.IsMovementBlocked(B("tallGrass"), BlockFace.North));
		Assert.Equal(1f, Block.Blocks[B("stone").type].GetStepHeightOnFace(B("stone"), BlockFace.North));
	}

	[Fact]
	public void RayFindsTheBlockAndTheFaceItEnters()
	{
		World world = NewWorld();
		Set(world, 8, 10, 8, B("stone"));
		Set(world, 3, 10, 3, B("tallGrass"));
		// A ray straight down from y=15 over the stone's cell, with 10 as its length; the other
		// arguments are passed as they stand.
		Assert.True(Voxel.Raycast(world, new Ray(new Vector3(8.5f, 15f, 8.3f), Vector3.down), 10f, -1, false, 37, 0f));
		WorldRayHitInfo hit = Voxel.voxelRayHitInfo;
		Assert.Equal("WorldMesh", hit.tag);
		Assert.Equal(new Vector3i(8, 10, 8), hit.blockPos);
		Assert.Equal(BlockFace.Top, hit.blockFace);
		// The hit is on the top at y=11, which is 15 - 11 = 4 away, so the squared distance is 16.
		Assert.Equal(11f, hit.point.y, 3);
		Assert.Equal(16f, hit.distanceSq, 3);
		Assert.True(Voxel.Raycast(world, new Vector3(0.2f, 10.5f, 8.5f), Vector3.right, 20f));
		Assert.Equal(BlockFace.West, Voxel.voxelRayHitInfo.blockFace);
		// From x=0.2 the ray enters the stone's west face at x=8, 7.8 along. A length of 5 falls
		// short of that, and at y=12.5 the ray passes above the stone, whose top is at 11.
		Assert.Equal(8f, Voxel.voxelRayHitInfo.point.x, 3);
		// Too short, or aimed past it: nothing.
		Assert.False(Voxel.Raycast(world, new Vector3(0.2f, 10.5f, 8.5f), Vector3.right, 5f));
		Assert.False(Voxel.Raycast(world, new Vector3(0.2f, 12.5f, 8.5f), Vector3.right, 20f));
		// Plants are hit too, so they can be harvested.
		Assert.True(Voxel.Raycast(world, new Vector3(3.5f, 14f, 3.5f), Vector3.down, 10f));
		// The hit reports the plant's own block value.
		Assert.Equal(B("tallGrass"), Voxel.voxelRayHitInfo.blockValue);
	}

	[Fact]
	public void IconsAndPreviewsAreDrawnFromTheSameShapes()
	{
		// Icons and previews are drawn on a client, where the layers have materials.
		GameManager.IsDedicatedServer = false;
		// Static data is loaded with true only after IsDedicatedServer is cleared; NewWorld then
		// makes the world.
		WorldStaticData.Init(true, new Texture2D[9], new Texture2D[9], null);
		World world = NewWorld();
		// Block icon: the shape drawn at the icon's template position into the layer meshes.
		Shader transparent = AtlasRegistry.Layers[AtlasRegistry.TransparentIndex].Material.shader;
		RenderChunkMeshToTexture icons = new RenderChunkMeshToTexture(64, 64);
		icons.RenderBlock(B("stone"), new Texture2D(64, 64));
		// The icon renderer's mesh filters are private, so the field is read by reflection; the
		// filter at OpaqueIndex holds the stone.
		MeshFilter[] filters = (MeshFilter[])typeof(RenderChunkMeshToTexture).GetField("ListMeshFilterMesh", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(icons);
		Mesh icon = filters[AtlasRegistry.OpaqueIndex].sharedMesh;
		Assert.Equal(24, icon.vertexCount);
		// The icon mesh is a unit cube centred in x and z and raised to y 1 to 2.
		AssertBox(Box(-0.5f, 1f, -0.5f, 0.5f, 2f, 0.5f), icon.bounds);
		// While the icon is held, the opaque layer's material uses the same shader as the
		// transparent layer.
		Assert.Same(AtlasRegistry.Layers[AtlasRegistry.OpaqueIndex].Material.shader, AtlasRegistry.Layers[AtlasRegistry.TransparentIndex].Material.shader);
		icons.Cleanup();
		// After Cleanup, the transparent layer still has the shader it had before rendering.
		Assert.Same(transparent, AtlasRegistry.Layers[AtlasRegistry.TransparentIndex].Material.shader);

		// Focus box and placement preview of the held block.
		Set(world, 8, 10, 8, B("stone"));
		// A player entity holds five of the stone in its inventory.
		Entity2 player = new GameObject("Player").AddComponent<Entity2>();
		player.inventory.AddItem(new ItemStack(B("stone").ToItemValue(), 5));
		RenderDisplacedCube focus = new RenderDisplacedCube();
		Vector3i at = new Vector3i(8, 10, 8);
		// With the last argument true, the wireframe box shows 0.05 outside the cell's corner at
		// (8,10,8).
		focus.Update(true, world, at, player, true);
		Transform wireframe = GameObject.Find("Wireframe").transform;
		Assert.True(wireframe.gameObject.activeSelf);
		AssertNear(new Vector3(7.95f, 9.95f, 7.95f), wireframe.position);
		// With false, the wireframe hides and a preview of the held block is built: a unit cube
		// centred at the cell's middle, (8.5,10.5,8.5).
		focus.Update(true, world, at, player, false);
		Assert.False(wireframe.gameObject.activeSelf);
		MeshFilter preview = GameObject.Find("BlockPreview").transform.GetChild(0).GetComponent<MeshFilter>();
		Assert.Equal(24, preview.sharedMesh.vertexCount);
		AssertBox(Box(-0.5f, -0.5f, -0.5f, 0.5f, 0.5f, 0.5f), preview.sharedMesh.bounds);
		AssertNear(new Vector3(8.5f, 10.5f, 8.5f), preview.transform.position);
		// A held sapling can't stand on stone: its preview over the stone is tinted red.
		player.inventory.SetSlot(0, new ItemStack(B("sapling").ToItemValue(), 1));
		// The sapling is aimed at the cell above the stone, and the newest preview child gets
		// _OverwriteRed set to 1.
		focus.Update(true, world, new Vector3i(8, 11, 8), player, false);
		Transform previews = GameObject.Find("BlockPreview").transform;
		Assert.Equal(1f, previews.GetChild(previews.childCount - 1).GetComponent<Renderer>().material.GetFloat("_OverwriteRed"));
	}
}
