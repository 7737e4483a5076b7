using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The living world as the host's game scene and GameManager join it: chunk streaming, lighting,
// block ticks, collapse and the day; then the rules they rest on on a hand-built world.
[Collection("Start")]
public class StreamingTests
{
	// The start of a listen server (with its local player) or a dedicated one, on the Default world
	// in a fresh game: the server comes up and ConnectionManager loads the game scene.
	static GameManager StartGame(bool _bDedicated, int _viewDim)
	{
		Player.Reset();
		Scenes.RegisterAll();
		GamePrefs.Set(EnumGamePrefs.DedicatedServer, _bDedicated);
		GamePrefs.Set(EnumGamePrefs.GameWorld, "Default");
		GamePrefs.Set(EnumGamePrefs.GameName, "Streaming" + Guid.NewGuid().ToString("N"));
		GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, _viewDim);
		GamePrefs.Set(EnumGamePrefs.DayNightLength, 40);
		GamePrefs.Set(EnumGamePrefs.ServerPort, 0);
		GamePrefs.Set(EnumGamePrefs.ControlPanelPort, 0);
		GameObject cm = new GameObject("ConnectionManager");
		cm.AddComponent<ConnectionManager>().IsPersistant = true;
		UnityEngine.Object.DontDestroyOnLoad(cm);
		Network.InitializeServer(8, 0, false);
		FramesUntil(() => GameManager.IsGameStarted);
		return (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager));
	}

	// Runs _test in a started game, then ends the game and deletes its save.
	static void InGame(bool _bDedicated, int _viewDim, Action<GameManager, World> _test)
	{
		EnumGamePrefs[] prefs = { EnumGamePrefs.DedicatedServer, EnumGamePrefs.GameWorld, EnumGamePrefs.GameName, EnumGamePrefs.OptionsChunksViewDim, EnumGamePrefs.DayNightLength, EnumGamePrefs.ServerPort, EnumGamePrefs.ControlPanelPort };
		object[] old = { GamePrefs.GetBool(prefs[0]), GamePrefs.GetString(prefs[1]), GamePrefs.GetString(prefs[2]), GamePrefs.GetInt(prefs[3]), GamePrefs.GetInt(prefs[4]), GamePrefs.GetInt(prefs[5]), GamePrefs.GetInt(prefs[6]) };
		GameManager gm = StartGame(_bDedicated, _viewDim);
		try
		{
			_test(gm, gm.World);
		}
		finally
		{
			string dir = WorldUtils.GetSaveGameDir();
			Player.Reset();
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
			for (int i = 0; i < prefs.Length; i++)
				GamePrefs.SetObject(prefs[i], old[i]);
		}
	}

	static void FramesUntil(Func<bool> _done)
	{
		for (int i = 0; i < 3000 && !_done(); i++)
		{
			Player.Frame(0.02f);
			Thread.Sleep(5);
		}
		Assert.True(_done());
	}

	// The highest block of the column.
	static int Top(World _world, int _x, int _z)
	{
		int y = WorldAccess.ChunkBlockYDimM1;
		while (y > 0 && _world.GetBlock(_x, y, _z).type == 0)
			y--;
		return y;
	}

	// A second of the game; the sky is updated at most every 0.1 s of real time.
	static void NextSecond()
	{
		Thread.Sleep(120);
		Player.Frame(1f);
	}

	static bool Lit(World _world, int _x, int _z)
	{
		Chunk c = _world.GetChunk(_x, _z);
		return c != null && !c.NeedsDecoration;
	}

	// A block that counts the ticks it gets, at the world time it gets them.
	class TickedBlock : Block
	{
		public List<ulong> Ticks = new List<ulong>();
		public List<Vector3i> At = new List<Vector3i>();

		public TickedBlock(bool _bRandom)
		{
			SetRotated(_bRandom);
			Material = Block.Blocks[1].Material;
		}

		public override void OnBlockAdded(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue)
		{
			Ticks.Add(((World)_world).worldTime);
			At.Add(_blockPos);
		}
	}

	static int Register(Block _block)
	{
		for (int id = 1; id < Block.Blocks.Length; id++)
		{
			if (Block.Blocks[id] is BlockAir)
			{
				Block.Blocks[id] = _block;
				_block.BlockId = id;
				return id;
			}
		}
		throw new Exception("no free block id");
	}

	static BlockValue B(int _type)
	{
		return new BlockValue((uint)_type);
	}

	[Fact]
	public void ChunksStreamAroundTheSpawnLitOnceNeighboursAreThereAndUnloadedWhenLeft()
	{
		InGame(true, 2, (gm, world) =>
		{
			Assert.True(GameConstants.IsDedicatedServer);
			// Rings 0..3 around the spawn chunk load; rings 0..2 have all neighbours and get lit.
			FramesUntil(() => world.ChunkCache.Count() == 49 && Lit(world, 2, -2) && Lit(world, -2, 2));
			Assert.False(Lit(world, 3, 0));
			Chunk c = world.GetChunk(0, 0);
			int h = Top(world, 5, 5);
			Assert.Equal(15, c.getLight(5, h + 1, 5, Chunk.LIGHT_TYPE.SUN));
			Assert.Equal(0, c.getLight(5, 2, 5, Chunk.LIGHT_TYPE.SUN));
			Assert.Empty(gm.m_ChunkManager.GetDisplayedGameObjects());

			// The spawn observer moves ten, then eleven chunks east: the chunks it left are
			// unloaded (those it counts as sent once its sent list has dropped them) and saved.
			Entity observer = GameObject.Find("SpawnObserver").GetComponent<Entity>();
			observer.SetPosition(new Vector3(160f, 64f, 8f));
			FramesUntil(() => Lit(world, 10, 0));
			observer.SetPosition(new Vector3(176f, 64f, 8f));
			FramesUntil(() => world.GetChunk(0, 0) == null && Lit(world, 11, 0) && world.ChunkCache.Count() == 49);
			Assert.Null(world.GetChunk(7, 0));
			// Only the unloaded chunks lie west of x 0.
			gm.SaveWorld();
			Assert.True(File.Exists(WorldUtils.GetSaveGameDir() + "/Region/r.-1.-1.7rg"));
		});
	}

	[Fact]
	public void ClientMeshesAndShowsTheLitChunksAroundItsPlayer()
	{
		InGame(false, 2, (gm, world) =>
		{
			Assert.NotNull(world.GetLocalPlayer());
			Vector3i pos = World.WorldToBlockPos(world.GetLocalPlayer().GetPosition());
			int cx = World.toChunkXZ(pos.x), cz = World.toChunkXZ(pos.z);
			// The chunks whose neighbours are all lit: the player's and the ring around it.
			FramesUntil(() => gm.m_ChunkManager.GetDisplayedGameObjects().Count == 9);
			Assert.True(gm.m_ChunkManager.IsDisplayed(cx, cz));
			Assert.False(gm.m_ChunkManager.IsDisplayed(cx + 2, cz));
			ChunkGameObject shown = gm.m_ChunkManager.GetChunkGameObject(world.GetChunk(cx, cz));
			Mesh opaque = shown.m_MeshesGO[AtlasRegistry.OpaqueIndex].GetComponent<MeshFilter>().sharedMesh;
			Assert.True(opaque.triangles.Length > 0);
			Assert.Equal(new Vector3(cx * 16, 0f, cz * 16), shown.transform.position);
			// A chunk that the server removes is no longer shown.
			gm.RemoveChunk(WorldChunkCache.makeKey(cx, cz));
			Assert.False(shown.gameObject.activeSelf);
		});
	}

	[Fact]
	public void ScheduledTicksRunOnceOnTimeAndRandomTicksReachTheBlocksAroundPlayers()
	{
		InGame(false, 1, (gm, world) =>
		{
			TickedBlock scheduled = new TickedBlock(false), random = new TickedBlock(true);
			int idScheduled = Register(scheduled), idRandom = Register(random);
			try
			{
				FramesUntil(() => world.ChunkCache.Count() == 25);
				Vector3i pos = new Vector3i(3, 200, 3);
				world.SetBlock(pos, B(idScheduled), false, false);
				ulong due = world.worldTime + 25;
				world.GetWBT().AddScheduledBlockUpdate(pos, idScheduled, 25);
				world.GetWBT().AddScheduledBlockUpdate(pos, idScheduled, 25);
				for (int x = 0; x < 16; x++)
				{
					for (int z = 0; z < 16; z++)
						world.SetBlock(new Vector3i(x, 201, z), B(idRandom), false, false);
				}
				// A day of 40 minutes is 10 ticks a second: five seconds are 50 ticks.
				for (int i = 0; i < 5; i++)
					Player.Frame(1f);
				Assert.Equal(new List<ulong> { due }, scheduled.Ticks);
				Assert.True(world.worldTime >= due + 20);
				Assert.NotEmpty(random.Ticks);
				// The random ticks around the player light the flame of a torch it stands by.
				Vector3i torch = new Vector3i(4, 100, 4);
				world.SetBlock(torch, Block.FindBlock("torch"), false, false);
				for (int i = 0; i < 100 && !gm.HasBlockParticleEffect(torch); i++)
				{
					world.GetLocalPlayer().SetPosition(new Vector3(5.5f, 100f, 4.5f));
					Player.Frame(1f);
				}
				Assert.True(gm.HasBlockParticleEffect(torch));
			}
			finally
			{
				Block.Blocks[idScheduled] = new BlockAir();
				Block.Blocks[idRandom] = new BlockAir();
			}
		});
	}

	[Fact]
	public void RemovingThePillarsFootMakesThePillarFall()
	{
		InGame(true, 1, (gm, world) =>
		{
			FramesUntil(() => world.ChunkCache.Count() == 25);
			// The highest column of the spawn chunk, so that nothing touches the pillar.
			Chunk c = world.GetChunk(0, 0);
			int bx = 1, bz = 1;
			for (int x = 1; x < 15; x++)
				for (int z = 1; z < 15; z++)
					if (Top(world, x, z) > Top(world, bx, bz))
					{
						bx = x;
						bz = z;
					}
			int h = Top(world, bx, bz), top = h + 12;
			List<BlockPosType> build = new List<BlockPosType>();
			for (int y = h + 1; y <= top; y++)
				build.Add(new BlockPosType(new Vector3i(bx, y, bz), B(1), true));
			gm.SetBlocksRPC(build);
			for (int i = 0; i < 5; i++)
				Player.Frame(0.2f);
			Assert.Equal(1, world.GetBlock(bx, top, bz).type);

			gm.SetBlocksRPC(new List<BlockPosType> { new BlockPosType(new Vector3i(bx, h + 1, bz), BlockValue.Air, true) });
			for (int i = 0; i < 40; i++)
				Player.Frame(0.2f);
			Assert.Equal(0, world.GetBlock(bx, top, bz).type);
			for (int y = h + 1; y < top; y++)
				Assert.Equal(1, world.GetBlock(bx, y, bz).type);
		});
	}

	[Fact]
	public void TheClockMovesTheDayTheSunAndTheSky()
	{
		InGame(false, 1, (gm, world) =>
		{
			WorldGameObject wgo = (WorldGameObject)UnityEngine.Object.FindObjectOfType(typeof(WorldGameObject));
			world.worldTime = 0;
			NextSecond();
			Assert.Equal(10ul, world.worldTime);
			Assert.Equal(8, WorldUtils.GetWorldHour(world.worldTime));
			Assert.True(world.IsDaytime());
			float morningSun = wgo.m_SunAndMoonPlane.eulerAngles.z;
			float morningLight = wgo.m_LightSun.light.intensity;
			Color morningSky = wgo.m_SkyPlane.renderer.material.GetColor("_MainColor");

			world.worldTime = 6000;
			NextSecond();
			Assert.Equal(14, WorldUtils.GetWorldHour(world.worldTime));
			Assert.NotEqual(morningSun, wgo.m_SunAndMoonPlane.eulerAngles.z);
			Assert.True(wgo.m_LightSun.light.intensity >= morningLight);

			world.worldTime = 18000;
			NextSecond();
			Assert.Equal(2, WorldUtils.GetWorldHour(world.worldTime));
			Assert.Equal(2, WorldUtils.GetWorldDay(world.worldTime));
			Assert.False(world.IsDaytime());
			Assert.False(wgo.m_LightSun.gameObject.activeSelf);
			Assert.True(wgo.m_LightMoon.gameObject.activeSelf);
			Color nightSky = wgo.m_SkyPlane.renderer.material.GetColor("_MainColor");
			Assert.True(nightSky.b < morningSky.b);
			Assert.True(world.GetSkyLight(0f) < 15);
		});
	}

	// A 3x3 world of chunks, stone up to y 9.
	static World FlatWorld(GameManager _gm)
	{
		WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
		World world = new World(_gm, null, new WorldChunkCache(), null, false);
		for (int cx = -1; cx <= 1; cx++)
		{
			for (int cz = -1; cz <= 1; cz++)
			{
				Chunk c = new Chunk();
				c.X = cx;
				c.Z = cz;
				for (int x = 0; x < 16; x++)
					for (int z = 0; z < 16; z++)
						for (int y = 0; y < 10; y++)
							c.SetBlockWithoutNotify(x, y, z, B(1));
				c.ResetStability();
				world.ChunkCache.AddChunk(c);
			}
		}
		return world;
	}

	static int Light(World _world, int _x, int _y, int _z, Chunk.LIGHT_TYPE _type)
	{
		return _world.GetChunkFromWorldPos(_x, _y, _z).getLight(World.toBlockXZ(_x), _y, World.toBlockXZ(_z), _type);
	}

	[Fact]
	public void SunFallsAndSpreadsSidewaysTorchLightFadesAndBothFollowBlockChanges()
	{
		Player.Reset();
		World world = FlatWorld(new GameObject("GameManager").AddComponent<GameManager>());
		// A stone roof at y 20 over x -8..7, z 0..15; a torch on the ground at x -1.
		for (int x = -8; x < 8; x++)
			for (int z = 0; z < 16; z++)
				world.GetChunkFromWorldPos(x, 20, z).SetBlockWithoutNotify(World.toBlockXZ(x), 20, z, B(1));
		world.GetChunk(-1, 0).SetBlockWithoutNotify(15, 10, 8, Block.FindBlock("torch"));
		// As ChunkManager's lighting thread does it, chunk by chunk.
		LightProcessor lp = new LightProcessor(world);
		LightRegenerator lr = new LightRegenerator(world);
		foreach (Chunk c in world.ChunkCache.GetChunkArray())
		{
			lp.LightChunk(c);
			lr.Stabilize(c);
		}

		Assert.Equal(15, Light(world, 8, 15, 8, Chunk.LIGHT_TYPE.SUN));
		Assert.Equal(14, Light(world, 7, 15, 8, Chunk.LIGHT_TYPE.SUN));
		Assert.Equal(10, Light(world, 3, 15, 8, Chunk.LIGHT_TYPE.SUN));
		Assert.Equal(0, Light(world, 3, 9, 8, Chunk.LIGHT_TYPE.SUN));
		// Torch light: 15 at the torch, one less per block, across the chunk border too.
		Assert.Equal(15, Light(world, -1, 10, 8, Chunk.LIGHT_TYPE.BLOCK));
		Assert.Equal(14, Light(world, 0, 10, 8, Chunk.LIGHT_TYPE.BLOCK));
		Assert.Equal(10, Light(world, 2, 10, 6, Chunk.LIGHT_TYPE.BLOCK));
		Assert.Equal(0, Light(world, -1, 9, 8, Chunk.LIGHT_TYPE.BLOCK));

		// Taking the torch away takes its light; a block on the open ground shades the cell below.
		world.SetBlock(new Vector3i(-1, 10, 8), BlockValue.Air, true, false);
		Assert.Equal(0, Light(world, 2, 10, 6, Chunk.LIGHT_TYPE.BLOCK));
		world.SetBlock(new Vector3i(12, 11, 12), B(1), true, false);
		Assert.Equal(14, Light(world, 12, 10, 12, Chunk.LIGHT_TYPE.SUN));
		world.SetBlock(new Vector3i(12, 11, 12), BlockValue.Air, true, false);
		Assert.Equal(15, Light(world, 12, 10, 12, Chunk.LIGHT_TYPE.SUN));
		Player.Reset();
	}

	class Runner : MonoBehaviour
	{
	}

	[Fact]
	public void OnlyGroupsCutOffFromTheGroundFall()
	{
		Player.Reset();
		try
		{
			World world = FlatWorld(null);
			PhysicsCalculator physics = new PhysicsCalculator();
			physics.Initialize(new GameObject("Physics").AddComponent<Runner>(), world);
			// A: a column with an arm; B: an arm reaching a column that still stands on the ground.
			foreach (Vector3i p in new[] { new Vector3i(2, 10, 2), new Vector3i(2, 11, 2), new Vector3i(3, 11, 2), new Vector3i(10, 10, 10), new Vector3i(10, 11, 10), new Vector3i(11, 11, 10), new Vector3i(12, 11, 10), new Vector3i(12, 10, 10) })
				world.SetBlock(p, B(1), false, false);
			foreach (Vector3i p in new[] { new Vector3i(2, 10, 2), new Vector3i(10, 10, 10) })
			{
				world.SetBlock(p, BlockValue.Air, false, false);
				physics.OnBlockRemoved(p.x, p.y, p.z);
			}
			for (int i = 0; i < 5; i++)
				Player.Frame(0.2f);

			Assert.Equal(0, world.GetBlock(3, 11, 2).type);
			Assert.Equal(1, world.GetBlock(3, 10, 2).type);
			Assert.Equal(1, world.GetBlock(2, 10, 2).type);
			Assert.Equal(1, world.GetBlock(10, 11, 10).type);
			Assert.Equal(1, world.GetBlock(11, 11, 10).type);
		}
		finally
		{
			Player.Reset();
		}
	}

	[Fact]
	public void ChunkRingsAreRequestedNearestFirstAndTicksRunInTimeOrder()
	{
		Player.Reset();
		try
		{
			Network.InitializeServer(8, 0, false);
			World world = FlatWorld(null);
			ChunkManager cm = new ChunkManager(null);
			cm.Initialize(world, null, true);
			Entity observer = new GameObject("Observer").AddComponent<Entity>();
			observer.SetPosition(new Vector3(40f, 64f, 40f));
			cm.AddObservedEntity(observer, false, 1);
			Assert.True(cm.UpdateObservedChunks(false));
			List<long> keys = new List<long>();
			for (long k = cm.DequeueChunkToLoad(); k != long.MaxValue; k = cm.DequeueChunkToLoad())
				keys.Add(k);
			// Rings 0..2 around chunk (2,2): 1 + 8 + 16 keys, each ring before the next.
			Assert.Equal(25, keys.Count);
			Assert.Equal(WorldChunkCache.makeKey(2, 2), keys[0]);
			for (int i = 1; i < keys.Count; i++)
			{
				int ring = Math.Max(Math.Abs(WorldChunkCache.extractX(keys[i]) - 2), Math.Abs(WorldChunkCache.extractZ(keys[i]) - 2));
				int prev = Math.Max(Math.Abs(WorldChunkCache.extractX(keys[i - 1]) - 2), Math.Abs(WorldChunkCache.extractZ(keys[i - 1]) - 2));
				Assert.True(ring >= prev);
			}
			Assert.False(cm.UpdateObservedChunks(false));
			// The widest view reaches ring 16, the last of the rings there are.
			Entity far = new GameObject("Far").AddComponent<Entity>();
			far.SetPosition(new Vector3(40f, 64f, 40f));
			cm.AddObservedEntity(far, false, 16);
			Assert.True(cm.UpdateObservedChunks(false));
			Assert.Equal(33 * 33, cm.GetChunksAroundPlayers().Count);

			// Ticks due at the same time run in position order, a later one only when due.
			TickedBlock block = new TickedBlock(false);
			int id = Register(block);
			try
			{
				GameManager.IsGameStarted = true;
				List<Vector3i> order = new List<Vector3i>();
				foreach (Vector3i p in new[] { new Vector3i(5, 12, 5), new Vector3i(4, 12, 5), new Vector3i(6, 12, 5) })
					world.SetBlock(p, B(id), false, false);
				world.worldTime = 100;
				world.GetWBT().ScheduleBlockTick(new Vector3i(6, 12, 5), id, 5);
				world.GetWBT().ScheduleBlockTick(new Vector3i(5, 12, 5), id, 3);
				world.GetWBT().ScheduleBlockTick(new Vector3i(4, 12, 5), id, 3);
				world.GetWBT().ScheduleBlockTick(new Vector3i(4, 12, 5), id, 4);
				world.worldTime = 102;
				world.GetWBT().Tick(new HashSet<long>(), null);
				Assert.Empty(block.Ticks);
				world.worldTime = 103;
				world.GetWBT().Tick(new HashSet<long>(), null);
				Assert.Equal(new List<ulong> { 103, 103 }, block.Ticks);
				Assert.Equal(new List<Vector3i> { new Vector3i(4, 12, 5), new Vector3i(5, 12, 5) }, block.At);
				world.worldTime = 105;
				world.GetWBT().Tick(new HashSet<long>(), null);
				Assert.Equal(3, block.Ticks.Count);
			}
			finally
			{
				GameManager.IsGameStarted = false;
				Block.Blocks[id] = new BlockAir();
			}
		}
		finally
		{
			Player.Reset();
		}
	}
}
