/*
 * Runs whole games through GameManager and checks the creatures it keeps, spawns, unloads and
 * reloads, plus the spawn-point block. Every test body runs inside InWorld, which snapshots five
 * GamePrefs first and, in a finally block, restores them, clears Player and deletes the world
 * folder. Dedicated games come from StartDedicated. Listen games come from StartClient, which also
 * sets up the objects a client needs, waits for the spawn window and spawns the local player. Time
 * moves only through Player.Frame at 0.05 s per frame. Frames and SlowFrames poll a condition
 * before each frame and stop at a cap, so each wait is followed by its own assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Creatures in a game as GameManager runs it: kept with the saved game, spawned as the enemy
// spawning option and the entity groups say, taken out with their unloaded chunk; and the player's
// spawn-point block.
[Collection("Entities")]
public class CreatureTests
{
    /// <summary>
    /// Every start in this file uses this world name, and InWorld deletes the matching folder under
    /// Data/Worlds, so each test begins without a save on disk.
    /// </summary>
    const string WorldName = "CreatureWorld";

    /// <summary>
    /// All prefs are written before the GameManager exists and StartGame runs. A second call with
    /// the same world and game name therefore opens the same save as the first, which the reload
    /// test depends on.
    /// </summary>
    static GameManager StartDedicated(bool _enemySpawning)
    {
        GamePrefs.Set(EnumGamePrefs.GameWorld, WorldName);
        GamePrefs.Set(EnumGamePrefs.GameName, "CreatureGame");
        GamePrefs.Set(EnumGamePrefs.DedicatedServer, true);
        GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, 2);
        GamePrefs.Set(EnumGamePrefs.EnemySpawning, _enemySpawning);
        Player.Reset();
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.StartGame();
        return gm;
    }

    /// <summary>
    /// The reload tests read the save right after this call (entities.xml, then a second
    /// StartDedicated), so they count on OnApplicationQuit to write it.
    /// </summary>
    static void Stop(GameManager _gm)
    {
        _gm.SendMessage("OnApplicationQuit");
        Player.Reset();
    }

    // Runs the test in a world of its own, then puts the prefs back and deletes the world.
    static void InWorld(Action _test)
    {
        // The prefs and old arrays are matched by index. Each old value is read with the getter
        // for that pref's type, so the loop in finally can hand it back to GamePrefs.Set
        // unchanged.
        EnumGamePrefs[] prefs = { EnumGamePrefs.GameWorld, EnumGamePrefs.GameName, EnumGamePrefs.DedicatedServer, EnumGamePrefs.OptionsChunksViewDim, EnumGamePrefs.EnemySpawning };
        object[] old = { GamePrefs.GetString(prefs[0]), GamePrefs.GetString(prefs[1]), GamePrefs.GetBool(prefs[2]), GamePrefs.GetInt(prefs[3]), GamePrefs.GetBool(prefs[4]) };
        string worldDir = GameUtils.GetDataPath("Data/Worlds") + "/" + WorldName;
        try
        {
            _test();
        }
        finally
        {
            // Player is reset before the prefs go back, so nothing left from a failed test runs
            // under the restored prefs.
            Player.Reset();
            for (int i = 0; i < prefs.Length; i++)
                GamePrefs.Set(prefs[i], old[i]);
            // The world folder is deleted only if it exists, because a test that failed before the
            // first save never creates it.
            if (Directory.Exists(worldDir))
                Directory.Delete(worldDir, true);
        }
    }

    /// <summary>
    /// The query is centred on the origin with a size of 100000, which covers every loaded chunk
    /// these small worlds have. Any EntityPlayer it returns is dropped, so the count is creatures
    /// only.
    /// </summary>
    static List<Entity2> Creatures(GameManager _gm)
    {
        List<Entity2> list = new List<Entity2>();
        foreach (Entity e in _gm.World.GetEntitiesInBounds(typeof(Entity2), new Bounds(Vector3.zero, Vector3.one * 100000f)))
        {
            if (!(e is EntityPlayer))
                list.Add((Entity2)e);
        }
        return list;
    }

    /// <summary>
    /// The condition is checked before each frame. If it already holds, no frame runs; otherwise at
    /// most _n frames run. No result is returned, so every caller asserts afterwards.
    /// </summary>
    static void Frames(int _n, Func<bool> _until)
    {
        for (int i = 0; i < _n && !_until(); i++)
            Player.Frame(0.05f);
    }

    // Frames that leave the chunk loading thread real time as well.
    static void SlowFrames(int _n, Func<bool> _until)
    {
        // The 2 ms sleep before each check gives the chunk loading thread wall-clock time that a
        // bare frame loop would not.
        Frames(_n, () =>
        {
            System.Threading.Thread.Sleep(2);
            return _until();
        });
    }

    [Fact]
    public void CreaturesAndSpawnerCountsComeBackWithTheSavedGame()
    {
        InWorld(() =>
        {
            GameManager gm = StartDedicated(true);
            // Waits up to 400 frames for seven creatures. The next assertion requires exactly
            // seven, which is as many as the spawners make.
            Frames(400, () => Creatures(gm).Count >= 7);
            List<Entity2> before = Creatures(gm);
            Assert.Equal(7, before.Count);
            // 30 damage to one creature lets the check after reload tell saved health apart from a
            // freshly spawned creature's full health.
            before[0].DamageEntity(new DamageSource(EnumDamageSourceType.DamageBlock, Vector3.zero), 30, false);
            // The spawners' state is serialized before Stop, so it can be compared byte for byte
            // with what the reloaded game writes.
            MemoryStream spawners = new MemoryStream();
            gm.entitySpawners.Write(new BinaryWriter(spawners));
            Stop(gm);

            gm = StartDedicated(true);
            // One frame after the restart is given for the saved entities to be in the world
            // before they are counted.
            Player.Frame(0.05f);
            List<Entity2> after = Creatures(gm);
            Assert.Equal(before.Count, after.Count);
            foreach (Entity2 e in before)
            {
                // Entities are looked up by their old entityId, so ids must survive the save.
                Entity2 again = (Entity2)gm.World.GetEntity(e.entityId);
                Assert.Equal(e.entityClass, again.entityClass);
                Assert.Equal(e.Health, again.Health);
                // A squared distance under 0.0001 allows positions to differ by at most 0.01
                // blocks.
                Assert.True((e.position - again.position).sqrMagnitude < 0.0001f);
            }
            Assert.Equal(before[0].GetMaxHealth() - 30, ((Entity2)gm.World.GetEntity(before[0].entityId)).Health);
            MemoryStream spawnersAgain = new MemoryStream();
            gm.entitySpawners.Write(new BinaryWriter(spawnersAgain));
            Assert.Equal(spawners.ToArray(), spawnersAgain.ToArray());
            // Full spawners spawn no more.
            Frames(60, () => false);
            // Frames(60, () => false) ran all 60 frames, so an unchanged count means the reloaded
            // spawners treat themselves as full.
            Assert.Equal(before.Count, Creatures(gm).Count);
            Stop(gm);
        });
    }

    [Fact]
    public void ACreatureThatStepsWhereNoChunkIsLoadedWaitsForItWithTheSavedEntities()
    {
        InWorld(() =>
        {
            GameManager gm = StartDedicated(false);
            // The count starts at -1, which never equals a real chunk count, so the first check
            // can never report the cache as settled.
            int count = -1;
            // Loading counts as settled once the chunk count is the same on two checks in a row,
            // up to 2000 slow frames.
            SlowFrames(2000, () =>
            {
                bool settled = count == gm.World.ChunkCache.Count();
                count = gm.World.ChunkCache.Count();
                return settled;
            });
            // Picks the loaded chunk with the largest X whose +X neighbour is not loaded. For
            // example, with chunks X -2..2 loaded, this is a chunk at X 2.
            Chunk edge = null;
            foreach (Chunk c in gm.World.ChunkCache.GetChunkArray())
            {
                if (gm.World.ChunkCache.GetChunk(c.X + 1, c.Z) == null && (edge == null || c.X > edge.X))
                    edge = c;
            }
            // A chunk is 16 blocks wide here, so x is that chunk's last column toward +X and z is
            // its middle column. With edge X 2 and Z 0, this gives x 47 and z 8.
            int x = edge.X * 16 + 15, z = edge.Z * 16 + 8;
            Entity2 zombie = (Entity2)EntityFactory.CreateEntity(new EntityCreationData { entityClass = EntityClass.FromString("zombie01"), pos = new Vector3(x + 0.5f, gm.World.GetHeight(x, z) + 1, z + 0.5f) });
            gm.World.SpawnEntityInWorld(zombie, false);
            int id = zombie.entityId;
            // A push of 1 along +X from the last column carries the zombie into the unloaded
            // neighbour within the 20 frames allowed.
            zombie.motion = new Vector3(1f, 0f, 0f);
            Frames(20, () => gm.World.GetEntity(id) == null);
            Assert.Null(gm.World.GetEntity(id));
            Stop(gm);
            // After Stop, the zombie is no longer in the world but its id must still be in the
            // game's entities.xml. This shows it was kept with the saved entities rather than
            // lost.
            string saved = File.ReadAllText(GameUtils.GetDataPath("Data/Worlds") + "/" + WorldName + "/Saves/CreatureGame/entities.xml");
            Assert.Contains("id=\"" + id + "\"", saved);
        });
    }

    [Fact]
    public void EnemySpawningOffSpawnsNoCreatureAndOnSpawnsThem()
    {
        InWorld(() =>
        {
            // With spawning off, 400 frames must pass without a single creature appearing.
            GameManager gm = StartDedicated(false);
            Frames(400, () => Creatures(gm).Count > 0);
            Assert.Empty(Creatures(gm));
            // The pref is switched on while the game runs, and creatures must appear within 100
            // frames, so the spawners read it while the game is running.
            GamePrefs.Set(EnumGamePrefs.EnemySpawning, true);
            Frames(100, () => Creatures(gm).Count > 0);
            Assert.NotEmpty(Creatures(gm));
            Stop(gm);
        });
    }

    [Fact]
    public void EveryClassOfTheSpawnersGroupsSpawns()
    {
        InWorld(() =>
        {
            GameManager gm = StartDedicated(true);
            HashSet<string> seen = new HashSet<string>();
            // Each frame, every creature is recorded by class name and then removed, so the
            // spawners keep making new ones. This stops once four distinct classes have been seen
            // or after 4000 frames.
            Frames(4000, () =>
            {
                foreach (Entity2 e in Creatures(gm))
                {
                    seen.Add(EntityClass.list[e.entityClass].entityClassName);
                    gm.World.RemoveEntity(e.entityId);
                }
                return seen.Count == 4;
            });
            // The SortedSet puts the names in a fixed order, so the assertion does not depend on
            // the order in which the classes happened to spawn.
            Assert.Equal(new[] { "animalStag", "zombie01", "zombieCop", "zombieCrawler" }, new SortedSet<string>(seen));
            Stop(gm);
        });
    }
    /// <summary>
    /// The key is held for one frame and released for one frame, so a single key-down reaches the
    /// game.
    /// </summary>
    static void Press(KeyCode _key)
    {
        Input.SetKey(_key, true);
        Player.Frame(0.05f);
        Input.SetKey(_key, false);
        Player.Frame(0.05f);
    }

    // A listen game, as the New game window starts it, with its local player spawned.
    static GameManager StartClient(out CustomInputs _inputs)
    {
        // Same world as the dedicated tests, but a separate game name, not dedicated, and both
        // ports set to 0.
        GamePrefs.Set(EnumGamePrefs.GameWorld, WorldName);
        GamePrefs.Set(EnumGamePrefs.GameName, "CreatureClient");
        GamePrefs.Set(EnumGamePrefs.DedicatedServer, false);
        GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, 2);
        GamePrefs.Set(EnumGamePrefs.ServerPort, 0);
        GamePrefs.Set(EnumGamePrefs.ControlPanelPort, 0);
        Player.Reset();
        // The block tables again, with the materials a client has (an earlier dedicated game left none).
        GameManager.IsDedicatedServer = false;
        WorldStaticData.Init(true, new Texture2D[9], new Texture2D[9], null);
        Scenes.RegisterAll();
        // The input and connection objects are marked DontDestroyOnLoad so they outlive the scene
        // that loads the game.
        _inputs = new GameObject("CustomInputs").AddComponent<CustomInputs>();
        UnityEngine.Object.DontDestroyOnLoad(_inputs.gameObject);
        GameObject cm = new GameObject("ConnectionManager");
        cm.AddComponent<ConnectionManager>().IsPersistant = true;
        UnityEngine.Object.DontDestroyOnLoad(cm);
        // Unity's legacy networking starts a server for 8 connections on listen port 0 without
        // NAT. The GameManager is not created here; the loop below finds it with FindObjectOfType
        // once the game has built it.
        Network.InitializeServer(8, 0, false);
        GameManager gm = null;
        Frames(1000, () =>
        {
            gm = (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager));
            return gm != null && gm.windowManager != null && gm.windowManager.IsWindowOpen(SpawnWindow.ID);
        });
        // Input key 8 confirms the open spawn window. The same key index also activates blocks in
        // EntityTests.
        Press(_inputs.inputKey[8]);
        Assert.True(gm.myPlayer.Spawned);
        // The spawners are cleared so that only creatures a test adds itself are in the world.
        gm.entitySpawners.Clear();
        return gm;
    }

    [Fact]
    public void ACreatureLeftBehindLeavesWithItsChunkAndComesBackWithIt()
    {
        InWorld(() =>
        {
            CustomInputs inputs;
            GameManager gm = StartClient(out inputs);
            EntityPlayerLocal player = gm.myPlayer;
            Vector3 home = player.GetPosition();
            // The zombie starts two blocks along +X from the spawned player.
            Entity2 zombie = (Entity2)EntityFactory.CreateEntity(new EntityCreationData { entityClass = EntityClass.FromString("zombieCop"), pos = home + new Vector3(2f, 0f, 0f) });
            gm.World.SpawnEntityInWorld(zombie, false);
            int id = zombie.entityId;
            Vector3 last = zombie.GetPosition();
            // The player goes far away and on (held up while the chunks around it load).
            float x = 500f;
            // Each check moves the respawn position half a block further along +X from a starting
            // offset of 500, for up to 2000 slow frames, until the zombie is gone from the world.
            SlowFrames(2000, () =>
            {
                player.SetRespawnPosition(home + new Vector3(x += 0.5f, 0f, 0f));
                // The position is read only while the zombie is still in the world, so last holds
                // where it stood just before its chunk went.
                if (gm.World.GetEntity(id) == null)
                    return true;
                last = zombie.GetPosition();
                return false;
            });
            Assert.Null(gm.World.GetEntity(id));
            // A last height above 0 shows the zombie was standing in the world when it left, not
            // falling out of it.
            Assert.True(last.y > 0f);
            // The respawn position is set back home until the zombie's chunk has loaded and the
            // entity with the same id is back.
            SlowFrames(2000, () =>
            {
                player.SetRespawnPosition(home);
                return gm.World.GetEntity(id) != null;
            });
            Entity2 again = (Entity2)gm.World.GetEntity(id);
            Assert.Equal(EntityClass.FromString("zombieCop"), again.entityClass);
            // The reloaded zombie must be within 0.1 blocks of its last seen position (squared
            // distance under 0.01).
            Assert.True((last - again.GetPosition()).sqrMagnitude < 0.01f);
            // There is no Player.Reset here; InWorld's finally block does it.
            gm.SendMessage("OnApplicationQuit");
        });
    }

    [Fact]
    public void APlacedSpawnPointBlockIsOnTheMapAndTheRespawnPoint()
    {
        InWorld(() =>
        {
            CustomInputs inputs;
            GameManager gm = StartClient(out inputs);
            EntityPlayerLocal player = gm.myPlayer;
            // Slot 4 is the fifth toolbelt slot, which is the one Alpha5 selects.
            player.inventory.SetSlot(4, new ItemStack(ItemClass.GetItem("sleepingBag"), 1));
            Press(KeyCode.Alpha5);
            // The sign of the axis follows OptionsInvertMouse, so the same turn is made whichever
            // way the option is set.
            Input.SetAxis("Mouse Y", GamePrefs.GetBool(EnumGamePrefs.OptionsInvertMouse) ? 5f : -5f);
            Player.Frame(0.05f);
            Input.SetAxis("Mouse Y", 0f);
            Player.Frame(0.05f);
            // The target position is read from the held item's hit info before placing, so the
            // checks below know where the bag should land.
            Vector3i pos = player.inventory.holdingItemData.hitInfo.blockPosOutside;
            Press(KeyCode.Mouse1);
            Assert.Equal(Block.FindBlock("sleepingBag").type, gm.World.GetBlock(pos).type);
            // The bag takes two blocks: the foot goes one block along +Z from the head.
            Assert.Equal(Block.FindBlock("sleepingBagFoot").type, gm.World.GetBlock(pos + new Vector3i(0, 0, 1)).type);
            // The spawn point list must hold exactly the head position and nothing else.
            Assert.Equal(new List<Vector3i> { pos }, player.SpawnPoints);

            // Away from it, the map shows it; a click selects it.
            Vector3i away = new Vector3i(pos.x + 20, 0, pos.z);
            // The player is moved 20 blocks along +X from the bag, onto the block centre one block
            // above ground height.
            player.SetPosition(new Vector3(away.x + 0.5f, gm.World.GetHeight(away.x, away.z) + 1, away.z + 0.5f));
            // Input key 12 opens the map; it is pressed again below to close it.
            Press(inputs.inputKey[12]);
            Transform map = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.Map);
            Transform bag = map.Find("Sprites/MapSpriteSleepingBagPlayer(Clone)");
            Assert.NotNull(bag);
            // The sprite's local position is divided by the UI pixel ratio and offset by half the
            // screen, because the map's origin is the screen centre. For example, local (100, -40)
            // with a ratio of 0.5 on an 800x600 screen gives the mouse position (600, 100).
            float r = NGuiDragAndDropItemRoot.GetPixelRatioFactor(NGuiDragAndDropItemRoot.uiRoot);
            Input.SetMousePosition(new Vector3(bag.localPosition.x / r + Screen.width / 2f, bag.localPosition.y / r + Screen.height / 2f, 0f));
            Press(KeyCode.Mouse0);
            // -1 means no spawn point is selected.
            Assert.NotEqual(-1L, player.selectedSpawnPointKey);
            Press(inputs.inputKey[12]);

            // Killed, the player comes back on it.
            player.DamageEntity(new DamageSource(EnumDamageSourceType.DamageBlock, Vector3.zero), 1000, false);
            // After death, the test waits up to 400 frames for the spawn window to open again.
            Frames(400, () => gm.windowManager.IsWindowOpen(SpawnWindow.ID));
            Press(inputs.inputKey[8]);
            Assert.True(player.Spawned);
            // Assert.Equal uses Vector3.Equals, which compares exactly, so the respawn must be at
            // the block's corner coordinates plus 1.25 in y with no rounding.
            Assert.Equal(new Vector3(pos.x, pos.y + 1.25f, pos.z), player.lastSpawnPosition.position);
            gm.SendMessage("OnApplicationQuit");
        });
    }
}
