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

[Collection("Entities")]
public class EntityTests
{
    const int Floor = 100;

    static BlockValue B(string _name)
    {
        return Block.FindBlock(_name);
    }

    static void Set(World _w, int _x, int _y, int _z, BlockValue _bv)
    {
        _w.SetBlock(new Vector3i(_x, _y, _z), _bv, false, false);
    }

    // A stone floor at y=Floor over x,z in [-_r, _r], open air above it.
    static void Flatten(World _w, int _r)
    {
        for (int x = -_r; x <= _r; x++)
            for (int z = -_r; z <= _r; z++)
            {
                Set(_w, x, Floor, z, B("stone"));
                for (int y = Floor + 1; y < Floor + 40; y++)
                    if (_w.GetBlock(x, y, z).type != 0)
                        Set(_w, x, y, z, BlockValue.Air);
            }
    }

    // Chunks -1..1 without a game: the world the rule tests use.
    static World NewWorld()
    {
        WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
        PathFinderThread.Cleanup();
        Player.Reset();
        World w = new World(null, null, new WorldChunkCache(), null, false);
        for (int x = -1; x <= 1; x++)
            for (int z = -1; z <= 1; z++)
            {
                Chunk c = new Chunk();
                c.X = x;
                c.Z = z;
                w.ChunkCache.AddChunk(c);
            }
        Flatten(w, 16);
        return w;
    }

    static T Spawn<T>(World _w, string _class, float _x, float _z) where T : Entity
    {
        Entity e = EntityFactory.CreateEntity(new EntityCreationData { entityClass = EntityClass.FromString(_class), pos = new Vector3(_x, Floor + 1, _z) });
        _w.SpawnEntityInWorld(e, false);
        return (T)e;
    }

    static EntityPlayer AddPlayer(World _w, float _x, float _z)
    {
        EntityPlayer p = new GameObject("Player").AddComponent<EntityPlayer>();
        p.SetPosition(new Vector3(_x, Floor + 1, _z));
        _w.SpawnEntityInWorld(p, false);
        return p;
    }

    // Ticks as GameManager runs them, a frame of 1/20 s each.
    static void Ticks(World _w, int _n, Func<bool> _until = null)
    {
        for (int i = 0; i < _n && (_until == null || !_until()); i++)
        {
            Player.Frame(0.05f);
            PathFinderThread.Instance.Update();
            _w.TickEntities();
        }
    }

    static void WithDedicatedGame(Action<GameManager> _test)
    {
        object[] old = { GamePrefs.GetObject(EnumGamePrefs.GameWorld), GamePrefs.GetObject(EnumGamePrefs.GameName), GamePrefs.GetObject(EnumGamePrefs.DedicatedServer), GamePrefs.GetObject(EnumGamePrefs.OptionsChunksViewDim) };
        string worldDir = GameUtils.GetDataPath("Data/Worlds") + "/EntWorld";
        if (Directory.Exists(worldDir))
            Directory.Delete(worldDir, true);
        GamePrefs.Set(EnumGamePrefs.GameWorld, "EntWorld");
        GamePrefs.Set(EnumGamePrefs.GameName, "EntGame");
        GamePrefs.Set(EnumGamePrefs.DedicatedServer, true);
        GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, 2);
        Player.Reset();
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        try
        {
            gm.StartGame();
            _test(gm);
        }
        finally
        {
            gm.SendMessage("OnApplicationQuit");
            Player.Reset();
            GamePrefs.Set(EnumGamePrefs.GameWorld, old[0]);
            GamePrefs.Set(EnumGamePrefs.GameName, old[1]);
            GamePrefs.Set(EnumGamePrefs.DedicatedServer, old[2]);
            GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, old[3]);
            if (Directory.Exists(worldDir))
                Directory.Delete(worldDir, true);
        }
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
            gm.entitySpawners.Clear();
            Flatten(w, 12);
            // A wall with a slit at eye height: seen through, walked around.
            for (int z = -3; z <= 3; z++)
            {
                Set(w, 3, Floor + 1, z, B("stone"));
                Set(w, 3, Floor + 3, z, B("stone"));
            }
            EntityPlayer near = AddPlayer(w, 7.5f, 0.5f);
            EntityPlayer far = AddPlayer(w, -9.5f, 0.5f);
            EntityZombie zombie = Spawn<EntityZombie>(w, "zombie01", 0.5f, 0.5f);
            zombie.SetRotation(90f, 0f);
            float zPassingWall = 0f;
            Frames(1200, () =>
            {
                if (zombie.position.x > 3f && zombie.position.x < 4f)
                    zPassingWall = Mathf.Max(zPassingWall, Mathf.Abs(zombie.position.z));
                return near.Health < near.GetMaxHealth();
            });
            Assert.Same(near, zombie.GetAttackTarget());
            Assert.True(zPassingWall > 3.5f);
            Assert.True(near.Health < near.GetMaxHealth());
            Assert.Equal(far.GetMaxHealth(), far.Health);
            Assert.True(zombie.GetDistanceSq(near) < 4f);
            Assert.Same(zombie, near.GetRevengeTarget());
        });
    }

    [Fact]
    public void SpawnersKeepTheirGroupsEntitiesUpToMaxCount()
    {
        WithDedicatedGame(gm =>
        {
            World w = gm.World;
            Func<List<Entity>> zombies = () => w.GetEntitiesInBounds(typeof(EntityZombie), new Bounds(Vector3.zero, Vector3.one * 10000f));
            Frames(200, () => zombies().Count >= 5);
            List<Entity> list = zombies();
            Assert.Equal(5, list.Count);
            foreach (Entity e in list)
            {
                Vector3i p = World.WorldToBlockPos(e.GetPosition());
                Assert.NotEqual(0, w.GetBlock(p.x, p.y - 1, p.z).type);
                Assert.Equal(EntityClass.FromString("zombie01"), e.entityClass);
            }
            ((Entity2)list[0]).kh();
            Frames(200, () => zombies().Count == 5 && !zombies().Contains(list[0]));
            Assert.Equal(5, zombies().Count);
            Assert.DoesNotContain(list[0], zombies());
        });
    }
}
