/*
 * Tests entity behaviour in two ways. Job tests start a real game, dedicated through
 * WithDedicatedGame or client through WithLocalPlayer. Both go through WithGamePrefs, which saves
 * four prefs, deletes the EntWorld folder before and after, and restores the prefs in finally;
 * time there moves only through Player.Frame. Rule tests build a bare World with NewWorld: nine
 * empty chunks flattened to stone up to Floor. They advance it with Ticks, which does by hand what
 * the game loop would: a frame, a path-finder update, then an entity tick. EntityCollection turns
 * off parallel runs for the "Entities" collection, which CreatureTests also uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Entities and their AI: the jobs through GameManager's world, then the rules (paths, task
// scheduling, damage and death, packets). GameManager, the block tables and the engine's scene are
// static, so these run apart.
[CollectionDefinition("Entities", DisableParallelization = true)]
public class EntityCollection
{
}

/// <summary>
/// Shares the "Entities" collection with CreatureTests, so no test in either class runs alongside
/// another.
/// </summary>
[Collection("Entities")]
public class EntityTests
{
    /// <summary>
    /// The top stone layer lies at y = Floor, so entities stand at Floor + 1 everywhere Flatten has
    /// run.
    /// </summary>
    const int Floor = 100;

    /// <summary>
    /// Looks the block up by name on every call.
    /// </summary>
    static BlockValue B(string _name)
    {
        return Block.FindBlock(_name);
    }

    static void Set(World _w, int _x, int _y, int _z, BlockValue _bv)
    {
        _w.SetBlock(new Vector3i(_x, _y, _z), _bv, false, false);
    }

    // Stone up to y=Floor over x,z in [-_r, _r] (no floating floor to fall), open air above it.
    static void Flatten(World _w, int _r)
    {
        for (int x = -_r; x <= _r; x++)
            for (int z = -_r; z <= _r; z++)
            {
                // Fills stone downward from Floor only until it meets existing stone, so ground
                // that is already solid below is left as it is.
                for (int y = Floor; y > 0 && _w.GetBlock(x, y, z).type != B("stone").type; y--)
                    Set(_w, x, y, z, B("stone"));
                // Clears every non-air block from Floor + 1 up to Floor + 39. Type 0 is treated as
                // already empty.
                for (int y = Floor + 1; y < Floor + 40; y++)
                    if (_w.GetBlock(x, y, z).type != 0)
                        Set(_w, x, y, z, BlockValue.Air);
            }
    }

    // Chunks -1..1 without a game: the world the rule tests use.
    static World NewWorld()
    {
        // The block tables are built without client materials (false), using nine blank textures
        // of each kind, and the path-finder thread and Player are cleared so nothing from an
        // earlier test remains.
        WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
        PathFinderThread.Cleanup();
        Player.Reset();
        World w = new World(null, null, new WorldChunkCache(), null, false);
        for (int x = -1; x <= 1; x++)
            for (int z = -1; z <= 1; z++)
            {
                // New chunks go in at chunk coordinates -1..1 on both axes. Flatten(w, 16) then
                // covers x and z from -16 to 16 across them.
                Chunk c = new Chunk();
                c.X = x;
                c.Z = z;
                w.ChunkCache.AddChunk(c);
            }
        Flatten(w, 16);
        return w;
    }

    /// <summary>
    /// The entity stands on the floor at Floor + 1. The cast to T throws InvalidCastException if
    /// the class makes some other kind of entity.
    /// </summary>
    static T Spawn<T>(World _w, string _class, float _x, float _z) where T : Entity
    {
        Entity e = EntityFactory.CreateEntity(new EntityCreationData { entityClass = EntityClass.FromString(_class), pos = new Vector3(_x, Floor + 1, _z) });
        _w.SpawnEntityInWorld(e, false);
        return (T)e;
    }

    static EntityPlayer AddPlayer(World _w, float _x, float _z)
    {
        // Players are made as a component on a new GameObject, not through EntityFactory, and then
        // placed on the floor.
        EntityPlayer p = new GameObject("Player").AddComponent<EntityPlayer>();
        p.SetPosition(new Vector3(_x, Floor + 1, _z));
        _w.SpawnEntityInWorld(p, false);
        return p;
    }

    // Ticks as GameManager runs them, a frame of 1/20 s each.
    static void Ticks(World _w, int _n, Func<bool> _until = null)
    {
        // _until is checked before each tick, so at most _n ticks run. Path results are fetched
        // with Update before TickEntities so entities can use them in the same tick.
        for (int i = 0; i < _n && (_until == null || !_until()); i++)
        {
            Player.Frame(0.05f);
            PathFinderThread.Instance.Update();
            _w.TickEntities();
        }
    }

    // A test game on a new world "EntWorld", its prefs put back and the world removed after it.
    static void WithGamePrefs(string _gameName, bool _dedicated, Action _test)
    {
        // The old values are matched by index with the restores in finally, each read with the
        // getter for its pref's type.
        object[] old = { GamePrefs.GetString(EnumGamePrefs.GameWorld), GamePrefs.GetString(EnumGamePrefs.GameName), GamePrefs.GetBool(EnumGamePrefs.DedicatedServer), GamePrefs.GetInt(EnumGamePrefs.OptionsChunksViewDim) };
        string worldDir = GameUtils.GetDataPath("Data/Worlds") + "/EntWorld";
        // A world folder left behind by an aborted run is deleted first, so the game starts new.
        if (Directory.Exists(worldDir))
            Directory.Delete(worldDir, true);
        GamePrefs.Set(EnumGamePrefs.GameWorld, "EntWorld");
        GamePrefs.Set(EnumGamePrefs.GameName, _gameName);
        GamePrefs.Set(EnumGamePrefs.DedicatedServer, _dedicated);
        GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, 2);
        Player.Reset();
        try
        {
            _test();
        }
        finally
        {
            Player.Reset();
            GamePrefs.Set(EnumGamePrefs.GameWorld, old[0]);
            GamePrefs.Set(EnumGamePrefs.GameName, old[1]);
            GamePrefs.Set(EnumGamePrefs.DedicatedServer, old[2]);
            GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, old[3]);
            if (Directory.Exists(worldDir))
                Directory.Delete(worldDir, true);
        }
    }

    static void WithDedicatedGame(Action<GameManager> _test)
    {
        WithGamePrefs("EntGame", true, () =>
        {
            GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
            try
            {
                gm.StartGame();
                _test(gm);
            }
            finally
            {
                // OnApplicationQuit is sent in finally, so a game whose assertions failed is still
                // shut down before WithGamePrefs restores the prefs.
                gm.SendMessage("OnApplicationQuit");
            }
        });
    }

    static void Frames(int _n, Func<bool> _until)
    {
        for (int i = 0; i < _n && !_until(); i++)
            Player.Frame(0.05f);
    }

    // ---- Jobs, through GameManager ----

    [Fact]
    public void ZombieTargetsTheNearestPlayerWalksAroundAWallAndHitsIt()
    {
        WithDedicatedGame(gm =>
        {
            World w = gm.World;
            // The spawners are cleared so that only the test's own zombie hunts, and the ground
            // around the origin is flattened for a predictable path.
            gm.entitySpawners.Clear();
            Flatten(w, 12);
            // A wall with a slit at eye height: seen through, walked around.
            for (int z = -3; z <= 3; z++)
            {
                // Stone at Floor + 1 and Floor + 3 with air between them leaves the slit at Floor
                // + 2 along z -3..3.
                Set(w, 3, Floor + 1, z, B("stone"));
                Set(w, 3, Floor + 3, z, B("stone"));
            }
            // The near player is 7 blocks from the zombie and the far one 10 blocks, both on the
            // same line.
            EntityPlayer near = AddPlayer(w, 7.5f, 0.5f);
            EntityPlayer far = AddPlayer(w, -9.5f, 0.5f);
            EntityZombie zombie = Spawn<EntityZombie>(w, "zombie01", 0.5f, 0.5f);
            zombie.SetRotation(90f, 0f);
            float zPassingWall = 0f;
            Frames(1200, () =>
            {
                // Records the largest |z| while the zombie is inside the wall's column (x 3 to 4).
                // The wall ends at |z| 3, so a value over 3.5 means the zombie went around its
                // end.
                if (zombie.position.x > 3f && zombie.position.x < 4f)
                    zPassingWall = Mathf.Max(zPassingWall, Mathf.Abs(zombie.position.z));
                // Stops as soon as the near player loses health, or after 1200 frames.
                return near.Health < near.GetMaxHealth();
            });
            Assert.Same(near, zombie.GetAttackTarget());
            Assert.True(zPassingWall > 3.5f);
            Assert.True(near.Health < near.GetMaxHealth());
            Assert.Equal(far.GetMaxHealth(), far.Health);
            // A squared distance under 4 puts the zombie within 2 blocks of its target.
            Assert.True(zombie.GetDistanceSq(near) < 4f);
            // Being hit also sets the zombie as the player's revenge target.
            Assert.Same(zombie, near.GetRevengeTarget());
        });
    }

    [Fact]
    public void SpawnersKeepTheirGroupsEntitiesUpToMaxCount()
    {
        WithDedicatedGame(gm =>
        {
            World w = gm.World;
            // All zombies within a 10000-wide box around the origin.
            Func<List<Entity>> zombies = () => w.GetEntitiesInBounds(typeof(EntityZombie), new Bounds(Vector3.zero, Vector3.one * 10000f));
            // Five is the most the spawners keep; the assertion below requires exactly five.
            Frames(200, () => zombies().Count >= 5);
            List<Entity> list = zombies();
            Assert.Equal(5, list.Count);
            foreach (Entity e in list)
            {
                // Each zombie stands in a loaded chunk and belongs to a class of the ZombiesAll
                // group.
                Assert.NotNull(w.GetChunkFromWorldPos(World.WorldToBlockPos(e.GetPosition())));
                Assert.Contains(EntityGroups.list["ZombiesAll"], g => g.entityClassId == e.entityClass);
            }
            ((Entity2)list[0]).Kill();
            // Waits until the count is back to five without the killed zombie, which means a
            // replacement has been spawned.
            Frames(200, () => zombies().Count == 5 && !zombies().Contains(list[0]));
            Assert.Equal(5, zombies().Count);
            Assert.DoesNotContain(list[0], zombies());
        });
    }

    /// <summary>
    /// The key is held for _frames frames, then released for one more frame.
    /// </summary>
    static void Press(KeyCode _key, int _frames)
    {
        Input.SetKey(_key, true);
        for (int i = 0; i < _frames; i++)
            Player.Frame(0.05f);
        Input.SetKey(_key, false);
        Player.Frame(0.05f);
    }

    // A client game: the local player spawned through the spawn window, on level ground.
    static void WithLocalPlayer(Action<GameManager, EntityPlayerLocal, CustomInputs> _test)
    {
        WithGamePrefs("EntClient", false, () =>
        {
            CustomInputs inputs = new GameObject("CustomInputs").AddComponent<CustomInputs>();
            // BuildGame makes the GameManager itself, so it is found with FindObjectOfType. The
            // test then waits up to 400 frames for the spawn window.
            Scenes.BuildGame();
            GameManager gm = (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager));
            Frames(400, () => gm.windowManager != null && gm.windowManager.IsWindowOpen(SpawnWindow.ID));
            EntityPlayerLocal player = gm.myPlayer;
            Assert.Same(player, gm.sessionState.playerState);
            Assert.False(player.Spawned);
            Assert.True(gm.windowManager.IsWindowOpen(SpawnWindow.ID));
            // Input key 8 confirms the spawn window.
            Press(inputs.inputKey[8], 1);
            Assert.True(player.Spawned);
            Assert.Equal(player.GetPosition(), player.lastSpawnPosition.position);
            Vector3i p = World.WorldToBlockPos(player.GetPosition());
            // The spawn is 1.25 above ground height, at the centre of block (0, 0).
            Assert.Equal(gm.World.GetHeight(p.x, p.z) + 1.25f, player.GetPosition().y);
            Assert.Equal(new Vector2(0.5f, 0.5f), new Vector2(player.position.x, player.position.z));
            // A 9x9 stone floor is laid one block under the player, with four blocks of air above
            // it, so the walking and looking tests get the same level ground whatever the world
            // generated.
            for (int x = -4; x <= 4; x++)
                for (int z = -4; z <= 4; z++)
                {
                    Set(gm.World, p.x + x, p.y - 1, p.z + z, B("stone"));
                    for (int y = p.y; y < p.y + 4; y++)
                        Set(gm.World, p.x + x, y, p.z + z, BlockValue.Air);
                }
            // OnApplicationQuit is not in a finally block here, so it is sent only when the test
            // body returns normally.
            _test(gm, player, inputs);
            gm.SendMessage("OnApplicationQuit");
        });
    }

    [Fact]
    public void LocalPlayerSpawnsOnTheGroundAfterTheSpawnWindowAndWalksByTheKeys()
    {
        WithLocalPlayer((gm, player, inputs) =>
        {
            // Forward (+z at yaw 0) and strafe right (+x).
            Vector3 start = player.GetPosition();
            // Input key 0 is held for 10 frames, and the move must exceed one block along z with
            // under 0.01 drift along x.
            Press(inputs.inputKey[0], 10);
            Vector3 moved = player.GetPosition() - start;
            Assert.True(moved.z > 1f && Mathf.Abs(moved.x) < 0.01f);
            start = player.GetPosition();
            // Input key 3 strafes; drift along z may be up to a quarter of the move along x.
            Press(inputs.inputKey[3], 10);
            moved = player.GetPosition() - start;
            Assert.True(moved.x > 1f && Mathf.Abs(moved.z) < moved.x / 4f);

            // The mouse turns it; number keys pick the toolbelt slot; the drop key drops one.
            Input.SetAxis("Mouse X", 2f);
            Player.Frame(0.05f);
            Input.SetAxis("Mouse X", 0f);
            // One frame of axis 2 turns the yaw by 2 times the sensitivity, to 3 decimals. For
            // example, a sensitivity of 5 gives 10 degrees from a starting yaw of 0.
            Assert.Equal(2f * GamePrefs.GetInt(EnumGamePrefs.OptionsMouseSensitivity), player.rotationYaw, 3);
            // Slot 2 is the one Alpha3 selects, and input key 9 drops the held stack.
            player.inventory.SetSlot(2, new ItemStack(ItemClass.GetItem("stoneAxe"), 1));
            Press(KeyCode.Alpha3, 1);
            Assert.Equal(2, player.inventory.holdingItemIdx);
            Press(inputs.inputKey[9], 1);
            Assert.True(player.inventory.GetOnInventoryPosition(2).IsEmpty());
            // The dropped axe must be an EntityItem within 2 blocks of the player's bounding box.
            Assert.Contains(gm.World.GetEntitiesInBounds(typeof(EntityItem), BoundsUtil.Expand(player.boundingBox, 2f, 2f, 2f)), e => ((EntityItem)e).itemStack.itemValue.type == ItemClass.GetItem("stoneAxe").type);

            // The attack button swings the held axe at the block it looks at.
            player.inventory.SetSlot(3, new ItemStack(ItemClass.GetItem("stoneAxe"), 1));
            Press(KeyCode.Alpha4, 1);
            // The target block is one unit along the look vector from the head.
            Vector3i front = World.WorldToBlockPos(player.getHeadPosition() + player.GetLookVector());
            Set(gm.World, front.x, front.y, front.z, B("stone"));
            Press(KeyCode.Mouse0, 1);
            // One swing of the stone axe leaves a damage of exactly 5 on stone.
            Assert.Equal(5, gm.World.GetBlock(front).Damage);
            // Activate on a chest in view opens its loot.
            gm.World.SetBlock(front, B("chest"));
            // Activating the chest opens the window named CraftingWindow.WindowName, which shows
            // its loot.
            Press(inputs.inputKey[8], 1);
            Assert.True(gm.windowManager.IsWindowOpen(CraftingWindow.WindowName));
            gm.windowManager.Close(CraftingWindow.WindowName);

            // Killed, it waits, then appears again at its last spawn with full health.
            Vector3 spawn = player.lastSpawnPosition.position;
            player.DamageEntity(new DamageSource(EnumDamageSourceType.DamageBlock, Vector3.zero), 1000, false);
            Assert.True(player.IsDead);
            // Death clears Spawned at once; the spawn window then opens again within 400 frames.
            Assert.False(player.Spawned);
            Frames(400, () => gm.windowManager.IsWindowOpen(SpawnWindow.ID));
            Press(inputs.inputKey[8], 1);
            Assert.True(player.Spawned);
            Assert.Equal(player.GetMaxHealth(), player.Health);
            // Only x and z are compared with the last spawn, to 3 decimals.
            Assert.Equal(spawn.x, player.position.x, 3);
            Assert.Equal(spawn.z, player.position.z, 3);
        });
    }

    [Fact]
    public void ActivateFacingTheChestShutsItsLootWindowAndItStaysShut()
    {
        WithLocalPlayer((gm, player, inputs) =>
        {
            Vector3i front = World.WorldToBlockPos(player.getHeadPosition() + player.GetLookVector());
            gm.World.SetBlock(front, B("chest"));
            // Each press of input key 8 toggles the window: open, then shut, then open again.
            Press(inputs.inputKey[8], 1);
            Assert.True(gm.windowManager.IsWindowOpen(CraftingWindow.WindowName));
            Press(inputs.inputKey[8], 1);
            Assert.False(gm.windowManager.IsWindowOpen(CraftingWindow.WindowName));
            Press(inputs.inputKey[8], 1);
            Assert.True(gm.windowManager.IsWindowOpen(CraftingWindow.WindowName));
        });
    }

    [Fact]
    public void AModalWindowWithholdsWalkLookAndAttackUntilItShutsAlsoAcrossARespawn()
    {
        WithLocalPlayer((gm, player, inputs) =>
        {
            // The axe goes into slot 0 and Alpha1 selects it, so a swing can damage a block.
            player.inventory.SetSlot(0, new ItemStack(ItemClass.GetItem("stoneAxe"), 1));
            Press(KeyCode.Alpha1, 1);
            // Walks, turns, then swings at a stone in view: whether each took effect.
            Func<bool[]> act = () =>
            {
                // Walks for 5 frames, then turns for one frame, then swings at a stone placed in
                // view.
                Vector3 start = player.GetPosition();
                Press(inputs.inputKey[0], 5);
                float yaw = player.rotationYaw;
                Input.SetAxis("Mouse X", 2f);
                Player.Frame(0.05f);
                Input.SetAxis("Mouse X", 0f);
                // The stone is placed after the turn so that it lies in view whether or not the
                // turn took effect.
                Vector3i front = World.WorldToBlockPos(player.getHeadPosition() + player.GetLookVector());
                Set(gm.World, front.x, front.y, front.z, B("stone"));
                Press(KeyCode.Mouse0, 1);
                // Damage is read before the stone is removed, so the next call starts with open
                // air again.
                bool hit = gm.World.GetBlock(front).Damage > 0;
                Set(gm.World, front.x, front.y, front.z, BlockValue.Air);
                // Scale with (1, 0, 1) drops y, so only horizontal movement over 0.2 blocks counts
                // as a walk.
                return new[] { Vector3.Scale(player.GetPosition() - start, new Vector3(1f, 0f, 1f)).magnitude > 0.2f, player.rotationYaw != yaw, hit };
            };
            // The crafting key opens crafting with the bag beside it, and shuts them.
            Press(inputs.inputKey[10], 1);
            // With crafting open, walking, turning and attacking all do nothing; once it is shut,
            // all three work again.
            Assert.Equal(new[] { false, false, false }, act());
            Press(inputs.inputKey[10], 1);
            Assert.Equal(new[] { true, true, true }, act());

            // Crafting is opened and the player is then killed. After the respawn the window still
            // holds back all three until key 10 shuts it.
            Press(inputs.inputKey[10], 1);
            player.DamageEntity(new DamageSource(EnumDamageSourceType.DamageBlock, Vector3.zero), 1000, false);
            Frames(400, () => gm.windowManager.IsWindowOpen(SpawnWindow.ID));
            Press(inputs.inputKey[8], 1);
            Assert.True(player.Spawned);
            Assert.Equal(new[] { false, false, false }, act());
            Press(inputs.inputKey[10], 1);
            Assert.Equal(new[] { true, true, true }, act());
        });
    }

    [Fact]
    public void TheMouseTurnsThePlayerOnPastAFullCircle()
    {
        WithLocalPlayer((gm, player, inputs) =>
        {
            // The axis is set to 30 divided by the sensitivity, so each frame turns exactly 30
            // degrees.
            Input.SetAxis("Mouse X", 30f / GamePrefs.GetInt(EnumGamePrefs.OptionsMouseSensitivity));
            float turned = 0f;
            for (int i = 0; i < 13; i++)
            {
                float yaw = player.rotationYaw;
                Player.Frame(0.05f);
                // DeltaAngle gives the signed shortest step, so wrapping past 360 does not reset
                // the sum. For example, 350 to 20 adds +30, and 13 frames give 390.
                turned += Mathf.DeltaAngle(yaw, player.rotationYaw);
            }
            Input.SetAxis("Mouse X", 0f);
            Assert.Equal(390f, turned, 1);
        });
    }

    // ---- Rules ----

    // The path of a zombie standing at (0.5, Floor+1, 0.5) [or on the given height] to the block.
    static NodeCursor PathTo(World _w, EntityZombie _z, int _x, int _y, int _z2, bool _movementBlocks = false, bool _avoidWater = false)
    {
        // The path is searched within a radius of 20. _movementBlocks and _avoidWater are passed
        // straight through to the navigator.
        return _z.GetNavigator().CalculatePath(_z, _x, _y, _z2, 20f, true, _movementBlocks, _avoidWater, false);
    }

    static bool Reaches(NodeCursor _path, int _x, int _y, int _z)
    {
        // A null path, meaning no path was found, counts as not reaching the target.
        if (_path == null)
            return false;
        PathNode last = _path.GetLastNode();
        return last.X == _x && last.Y == _y && last.Z == _z;
    }

    static List<PathNode> Nodes(NodeCursor _path)
    {
        List<PathNode> list = new List<PathNode>();
        for (int i = 0; i < _path.GetCount(); i++)
            list.Add(_path.GetNodeAt(i));
        return list;
    }

    [Fact]
    public void PathsGoAroundWallsStepUpDropAtMostThreeClimbLaddersAndPassDoorsAndWaterOnlyWhenAllowed()
    {
        // On open flat ground the path stays on z 0 at floor height the whole way.
        World w = NewWorld();
        EntityZombie z = Spawn<EntityZombie>(w, "zombie01", 0.5f, 0.5f);
        int y = Floor + 1;
        Assert.True(Nodes(PathTo(w, z, 5, y, 0)).TrueForAll(n => n.Z == 0 && n.Y == y));

        // Two high wall at x=2 over z -1..1: around it.
        for (int zz = -1; zz <= 1; zz++)
        {
            // A two-high wall at x 2 covers z -1..1; the path must detour to |z| 2 or more.
            Set(w, 2, y, zz, B("stone"));
            Set(w, 2, y + 1, zz, B("stone"));
        }
        NodeCursor around = PathTo(w, z, 5, y, 0);
        Assert.True(Reaches(around, 5, y, 0));
        Assert.Contains(Nodes(around), n => Math.Abs(n.Z) >= 2);
        for (int zz = -1; zz <= 1; zz++)
        {
            Set(w, 2, y, zz, BlockValue.Air);
            Set(w, 2, y + 1, zz, BlockValue.Air);
        }

        // One block: stepped over.
        Set(w, 2, y, 0, B("stone"));
        NodeCursor step = PathTo(w, z, 5, y, 0);
        Assert.True(Reaches(step, 5, y, 0));
        // A single block is stepped onto: the path passes over x 2 at one block up.
        Assert.Contains(Nodes(step), n => n.X == 2 && n.Y == y + 1);
        Set(w, 2, y, 0, BlockValue.Air);

        // A three high wall across the floor: only up to it; a closed door hung at head height in it
        // passes only when blocks in the way are allowed.
        for (int zz = -16; zz <= 16; zz++)
            for (int h = 0; h < 3; h++)
                Set(w, 2, y + h, zz, B("stone"));
        // The three-high wall runs along z -16..16, across the whole flattened area, so there is
        // no way around it.
        NodeCursor blocked = PathTo(w, z, 5, y, 0);
        Assert.False(Reaches(blocked, 5, y, 0));
        // The search may return nothing, or a path that ends before the wall.
        Assert.True(blocked == null || blocked.GetLastNode().X < 2);
        // This opens a gap at z 0 with air at foot height and a door at head height, under the
        // stone at y + 2.
        Set(w, 2, y, 0, BlockValue.Air);
        Set(w, 2, y + 1, 0, B("door"));
        // Without _movementBlocks the door blocks the path; with it, the path goes through.
        Assert.False(Reaches(PathTo(w, z, 5, y, 0), 5, y, 0));
        Assert.True(Reaches(PathTo(w, z, 5, y, 0, true), 5, y, 0));

        // A ladder up the wall to a ledge on top: climbed; plain stone there is not.
        Set(w, 2, y, 0, B("stone"));
        // Refills the gap, then stands a three-high ladder against the wall's -x face. The wall's
        // top at y + 3 is reached only via the ladder.
        Set(w, 2, y + 1, 0, B("stone"));
        for (int h = 0; h < 3; h++)
            Set(w, 1, y + h, 0, B("ladder"));
        NodeCursor ladder = PathTo(w, z, 2, y + 3, 0);
        Assert.True(Reaches(ladder, 2, y + 3, 0));
        // At least one node of the ladder path is marked IsOnTop.
        Assert.Contains(Nodes(ladder), n => n.IsOnTop);
        for (int h = 0; h < 3; h++)
            Set(w, 1, y + h, 0, B("stone"));
        // With the ladder turned to stone, the top of the wall cannot be reached.
        Assert.False(Reaches(PathTo(w, z, 2, y + 3, 0), 2, y + 3, 0));
        for (int zz = -16; zz <= 16; zz++)
            for (int h = 0; h < 3; h++)
                Set(w, 2, y + h, zz, BlockValue.Air);
        for (int h = 0; h < 3; h++)
            Set(w, 1, y + h, 0, BlockValue.Air);

        // Down from a ledge: three blocks are dropped, four are not.
        for (int h = 1; h <= 4; h++)
            for (int zz = -16; zz <= 16; zz++)
                for (int x = -16; x <= 1; x++)
                    Set(w, x, Floor + h, zz, B("stone"));
        // The ledge fills Floor + 1 to Floor + 4, so from Floor + 5 the drop to Floor + 1 is four
        // blocks and no path is found.
        z.SetPosition(new Vector3(0.5f, Floor + 5, 0.5f));
        Assert.False(Reaches(PathTo(w, z, 5, y, 0), 5, y, 0));
        for (int zz = -16; zz <= 16; zz++)
            for (int x = -16; x <= 1; x++)
                Set(w, x, Floor + 4, zz, BlockValue.Air);
        // With the top layer removed, the zombie stands at Floor + 4 and the three-block drop is
        // taken.
        z.SetPosition(new Vector3(0.5f, Floor + 4, 0.5f));
        Assert.True(Reaches(PathTo(w, z, 5, y, 0), 5, y, 0));
        for (int h = 1; h <= 3; h++)
            for (int zz = -16; zz <= 16; zz++)
                for (int x = -16; x <= 1; x++)
                    Set(w, x, Floor + h, zz, BlockValue.Air);
        // The zombie goes back onto the cleared floor for the water check.
        z.SetPosition(new Vector3(0.5f, y, 0.5f));

        // A two deep water trench across the floor: crossed unless water is avoided.
        for (int zz = -16; zz <= 16; zz++)
            for (int x = 2; x <= 3; x++)
            {
                // Water at Floor and Floor - 1 over stone at Floor - 2 makes the trench two deep
                // across x 2..3 over the full width.
                Set(w, x, Floor, zz, B("water"));
                Set(w, x, Floor - 1, zz, B("water"));
                Set(w, x, Floor - 2, zz, B("stone"));
            }
        Assert.True(Reaches(PathTo(w, z, 5, y, 0), 5, y, 0));
        // The same trench is uncrossable when water is to be avoided.
        Assert.False(Reaches(PathTo(w, z, 5, y, 0, false, true), 5, y, 0));
    }

    /// <summary>
    /// A task whose start and interrupt answers are set by the test, counting how often the
    /// scheduler starts, stops and updates it.
    /// </summary>
    class FakeTask : AITask
    {
        public bool canStart = true;
        public bool interruptible = true;
        public int started, stopped, updates;

        public FakeTask(int _bits)
        {
            // The mutex bits are set in the constructor; tasks whose bits share a set bit may not
            // run together.
            MutexBits = _bits;
        }

        public override bool CanStart() => canStart;
        public override bool IsInterruptible() => interruptible;
        public override void OnStart() => started++;
        public override void OnStop() => stopped++;
        public override void OnUpdate() => updates++;
    }

    [Fact]
    public void TasksRunByPriorityExceptWhereTheirMutexBitsMeetOrARunningTaskWontBeInterrupted()
    {
        AITaskScheduler s = new AITaskScheduler();
        // a and b share bit 1; c uses bit 4, so c never conflicts with either.
        FakeTask a = new FakeTask(1), b = new FakeTask(1), c = new FakeTask(4);
        // A lower number wins here: a at 1 runs ahead of b at 2.
        s.AddTask(1, a);
        s.AddTask(2, b);
        s.AddTask(3, c);
        s.UpdateTasks();
        // The first update runs a and c, and b is kept out by a's bit.
        Assert.Equal(new AITask[] { a, c }, s.GetRunningTasks().ConvertAll(e => e.task));
        // Once a can no longer start, it is stopped once and b takes its bit. The running list
        // then reads c, b in that order.
        a.canStart = false;
        s.UpdateTasks();
        Assert.Equal(1, a.stopped);
        Assert.Equal(new AITask[] { c, b }, s.GetRunningTasks().ConvertAll(e => e.task));
        // A less important task that may not be interrupted keeps a more important one out.
        b.interruptible = false;
        // a may start again and outranks b, but b will not be interrupted, so the list stays c, b.
        a.canStart = true;
        s.UpdateTasks();
        Assert.Equal(new AITask[] { c, b }, s.GetRunningTasks().ConvertAll(e => e.task));
    }

    [Fact]
    public void HitsMakeTheAttackerTheTargetAndADeathCountsForTheKillerThenTheBodyGoes()
    {
        World w = NewWorld();
        EntityPlayer p = AddPlayer(w, -9.5f, 0.5f);
        EntityZombie z = Spawn<EntityZombie>(w, "zombie01", 0.5f, 0.5f);
        // The hit names the player's entityId as its source.
        DamageInfo hit = new DamageInfo(EnumDamageSourceType.DamageBlock, p.entityId, Vector3.right, null, Vector3.zero, Vector2.zero);
        Assert.True(z.DamageEntity(hit, 30, false));
        // 30 damage leaves 70, so this zombie class starts at 100 health.
        Assert.Equal(70, z.Health);
        // Two ticks let the AI turn the revenge target into the attack target.
        Ticks(w, 2);
        Assert.Same(p, z.GetRevengeTarget());
        Assert.Same(p, z.GetAttackTarget());
        Assert.True(z.DamageEntity(hit, 70, false));
        Assert.True(z.IsDead);
        // A dead entity takes no more damage, and DamageEntity reports false.
        Assert.False(z.DamageEntity(hit, 10, false));
        Assert.Equal(1, p.KilledZombies);
        Assert.Equal(1, p.Score);
        Assert.Equal(1, z.Died);
        // The body stays timeStayAfterDeath ticks; two more are allowed before it must be gone
        // from the world.
        Ticks(w, z.timeStayAfterDeath + 2);
        Assert.Null(w.GetEntity(z.entityId));
        // An invulnerable player refuses the hit and keeps full health.
        p.isEntityInvulnerable = true;
        Assert.False(p.DamageEntity(hit, 10, false));
        Assert.Equal(p.GetMaxHealth(), p.Health);
    }

    [Fact]
    public void ZombieBreaksTheDoorBetweenItAndThePlayer()
    {
        WithDedicatedGame(gm =>
        {
            World w = gm.World;
            // Only the test's zombie is in the world, on flattened ground.
            gm.entitySpawners.Clear();
            Flatten(w, 12);
            int y = Floor + 1;
            // A wall with a slit at eye height and a door hung at head height.
            for (int zz = -12; zz <= 12; zz++)
            {
                // Stone at y and y + 2 along z -12..12 leaves a slit at y + 1 to see through.
                Set(w, 3, y, zz, B("stone"));
                Set(w, 3, y + 2, zz, B("stone"));
            }
            // At z 0 the slit holds the door, with air below it, so the only way through is to
            // break the door.
            Set(w, 3, y, 0, BlockValue.Air);
            Set(w, 3, y + 1, 0, B("door"));
            EntityPlayer p = AddPlayer(w, 7.5f, 3.5f);
            EntityZombie z = Spawn<EntityZombie>(w, "zombie01", 0.5f, 0.5f);
            z.SetRotation(90f, 0f);
            // Physics would drop the hanging door.
            GameManager.IsPhysicsEnabled = false;
            // Up to 3000 frames, until the player is hurt.
            Frames(3000, () => p.Health < p.GetMaxHealth());
            GameManager.IsPhysicsEnabled = true;
            // The door's place must now be type 0, the same value Flatten treats as empty.
            Assert.Equal(0, w.GetBlock(3, y + 1, 0).type);
            Assert.True(p.Health < p.GetMaxHealth());
        });
    }

    [Fact]
    public void HurtAnimalsFleeAndSeenPlayersAreHiddenFrom()
    {
        World w = NewWorld();
        // The stag is 6 blocks from the player, on the same line.
        EntityMovement stag = Spawn<EntityMovement>(w, "animalStag", 0.5f, 0.5f);
        stag.SetRotation(-90f, 0f);
        EntityPlayer p = AddPlayer(w, -5.5f, 0.5f);
        Ticks(w, 200);
        // After 200 ticks the stag must be more than √37 (about 6.08) blocks away, so it moved off
        // from the player it saw.
        Assert.True(stag.GetDistanceSq(p) > 36f + 1f);
        // Hurt, it runs from where it stands.
        stag.SetRotation(0f, 0f);
        // The player is moved to the far corner of the flattened area, so running from the attack
        // is not the same as running from the player nearby.
        p.SetPosition(new Vector3(-14.5f, Floor + 1, 14.5f));
        Vector3 before = stag.position;
        // One point of damage from the player is enough to set it as the revenge target.
        stag.DamageEntity(new DamageInfo(EnumDamageSourceType.DamageBlock, p.entityId, Vector3.zero, null, Vector3.zero, Vector2.zero), 1, false);
        Assert.Same(p, stag.GetRevengeTarget());
        // Up to 300 ticks for the stag to move more than 2 blocks from where it was hit.
        Ticks(w, 300, () => (stag.position - before).sqrMagnitude > 4f);
        Assert.True((stag.position - before).sqrMagnitude > 4f);
    }

    [Fact]
    public void CreaturesSwimUpAndWanderNearPlayers()
    {
        // Water fills x, z -3..3 from Floor - 2 to Floor, three blocks deep.
        World w = NewWorld();
        // Three deep water: the zombie keeps its head up.
        for (int x = -3; x <= 3; x++)
            for (int zz = -3; zz <= 3; zz++)
                for (int y = Floor - 2; y <= Floor; y++)
                    Set(w, x, y, zz, B("water"));
        EntityZombie swimmer = Spawn<EntityZombie>(w, "zombie01", 0.5f, 0.5f);
        // The zombie starts at the bottom of the water.
        swimmer.SetPosition(new Vector3(0.5f, Floor - 2, 0.5f));
        float top = 0f;
        // The condition always returns false, so all 100 ticks run; it only tracks the highest y
        // reached.
        Ticks(w, 100, () => { top = Mathf.Max(top, swimmer.position.y); return false; });
        // The zombie must get to within half a block of the surface at Floor.
        Assert.True(top > Floor - 0.5f);

        World w2 = NewWorld();
        // The zombie and the player are at opposite corners, √(30² + 30²) ≈ 42.4 blocks apart.
        EntityZombie wanderer = Spawn<EntityZombie>(w2, "zombie01", 14.5f, 14.5f);
        // A player near enough to wake it, too far to be its target.
        AddPlayer(w2, -15.5f, -15.5f);
        Vector3 start = wanderer.position;
        // Up to 4000 ticks for the zombie to wander more than 2 blocks.
        Ticks(w2, 4000, () => (wanderer.position - start).sqrMagnitude > 4f);
        Assert.True((wanderer.position - start).sqrMagnitude > 4f);
    }

    /// <summary>
    /// Serializes the packet, then reads it back the way a receiver would: the id first, then a new
    /// packet of that type created from the id, which reads the rest.
    /// </summary>
    static T RoundTrip<T>(T _packet) where T : NetPackage
    {
        MemoryStream ms = new MemoryStream();
        _packet.Write(new BinaryWriter(ms));
        BinaryReader br = new BinaryReader(new MemoryStream(ms.ToArray()));
        NetPackage p = NetPackage.CreatePacket(NetPackage.ReadPacketId(br));
        p.Read(br);
        return (T)p;
    }

    [Fact]
    public void EntityPacketsCarryTheirEntitysState()
    {
        World client = NewWorld();
        // The server world shares the client's chunk cache, so both see the same blocks, while
        // their entities are kept apart.
        World server = new World(null, null, client.ChunkCache, null, false);
        EntityPlayer p = AddPlayer(client, -9.5f, 0.5f);
        EntityZombie z = Spawn<EntityZombie>(server, "zombie01", 0.5f, 0.5f);
        // Yaw 90 and pitch -45 are what the copy must show after the relative move below.
        z.SetRotation(90f, -45f);

        // Spawning from the packet creates a copy with the same id, marked remote, at the server
        // entity's position.
        RoundTrip(new EntitySpawnPackage(new EntityCreationData(z))).Process(client, null);
        EntityZombie copy = (EntityZombie)client.GetEntity(z.entityId);
        Assert.True(copy.isEntityRemote);
        Assert.Equal(z.position, copy.position);

        z.SetPosition(new Vector3(3.5f, Floor + 1, 0.5f));
        RoundTrip(new EntityPositionPacket(z)).Process(client, null);
        // The copy takes three ticks to reach the new position.
        Ticks(client, 3);
        Assert.Equal(z.position, copy.position);
        Assert.Equal(90f, copy.rotationYaw, 3);

        // The relative move is counted in 1/32 of a block, and the rotation in 256ths of a turn.
        // So (16, 0, -8) moves the copy from (3.5, _, 0.5) to (4, _, 0.25), and 64 and -32 become
        // 90 and -45 degrees.
        RoundTrip(new EntityRelPosAndRotationPackage(z.entityId, new Vector3i(16, 0, -8), 64, -32, true)).Process(client, null);
        Ticks(client, 3);
        Assert.Equal(new Vector3(4f, Floor + 1, 0.25f), copy.position);
        Assert.Equal(90f, copy.rotationYaw, 3);
        Assert.Equal(-45f, copy.rotationPitch, 3);

        z.SetPosition(new Vector3(-3.5f, Floor + 1, 2.5f));
        // A teleport takes effect at once, with no ticks.
        RoundTrip(new EntityTeleportPackage(z)).Process(client, null);
        Assert.Equal(z.position, copy.position);

        // The damage names the player, which exists in the client world, so the copy takes 25
        // damage (down to 75) and its revenge target is set there.
        RoundTrip(new EntityDamagePacket(z.entityId, new DamageInfo(EnumDamageSourceType.DamageBlock, p.entityId, Vector3.right, "Bip001 Head", Vector3.up, Vector2.zero), 25)).Process(client, null);
        Assert.Equal(75, copy.Health);
        Assert.Same(p, copy.GetRevengeTarget());

        // The destroy packet removes the copy from the client world.
        RoundTrip(new EntityDestroyPackage(z.entityId)).Process(client, null);
        Assert.Null(client.GetEntity(z.entityId));
    }
}
