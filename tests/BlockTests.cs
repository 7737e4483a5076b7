/*
 * xUnit facts that each build their own world, or only load the static data, then call block,
 * item, crafting and loot code through the same methods the game calls and assert the blocks,
 * drops, tile entities and inventories that result. NewWorld loads the static data, calls
 * Player.Reset, fixes the random seed and builds a 3x3 chunk world, so every fact that calls it
 * starts the same way; the crafting and loot facts call WorldStaticData.Init alone. Ticks and
 * Player.Frame move time on, Drops reads the item entities that came out, and chunk save/load
 * round trips check what tile entities keep.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Block behaviours, items, crafting, loot and explosions: each job through the world as
// GameManager joins it, then the rules the jobs rest on.
public class BlockTests
{
    /// <summary>
    /// Height of the dirt layer in every test chunk: stone fills y 0 to Floor-1 and dirt lies at
    /// y=Floor, so Floor+1 is the first air cell, where the facts place blocks and players.
    /// </summary>
    const int Floor = 10;

    /// <summary>
    /// The BlockValue registered under the name; used here only after WorldStaticData.Init has run.
    /// </summary>
    static BlockValue B(string _name)
    {
        return Block.FindBlock(_name);
    }

    static Vector3i P(int _x, int _y, int _z)
    {
        return new Vector3i(_x, _y, _z);
    }

    // Chunks -1..1 of a game without network: stone, a dirt floor at y=Floor, sunlit air above.
    static World NewWorld()
    {
        // Loads the static data that B, I, Block.Blocks and the later lookups read, so it runs
        // before anything below names a block.
        WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
        // Player.Reset runs before any GameObject is made, and the fixed Random seed and world
        // seed make growth odds and loot draws repeat from run to run.
        Player.Reset();
        UnityEngine.Random.seed = 7;
        // The manager and the world point at each other: the world is built with the manager, then
        // the manager's world field is set, so code that reaches the world through the manager
        // (GetGameManager in the loot fact) gets this one.
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        World w = new World(gm, null, new WorldChunkCache(), null, false);
        gm.world = w;
        w.SetSeed(7);
        // Nine chunks, cx and cz from -1 to 1, cover world x and z from -16 to 31, so x=15 and
        // x=16 lie on either side of a chunk border and (20, 20) is still loaded.
        for (int cx = -1; cx <= 1; cx++)
            for (int cz = -1; cz <= 1; cz++)
            {
                Chunk c = new Chunk();
                c.X = cx;
                c.Z = cz;
                for (int x = 0; x < 16; x++)
                    for (int z = 0; z < 16; z++)
                    {
                        // Each column gets stone for y 0 to 9 and dirt at y=10; everything above
                        // is left as air.
                        for (int y = 0; y < Floor; y++)
                            c.SetBlockWithoutNotify(x, y, z, B("stone"));
                        c.SetBlockWithoutNotify(x, Floor, z, B("dirt"));
                    }
                // Stability and sunlight are worked out only once the block data is complete and
                // before the chunk goes into the cache; the plant facts depend on the sunlit air
                // above the floor.
                c.ResetStability();
                c.RefreshSunlight();
                w.ChunkCache.AddChunk(c);
            }
        return w;
    }

    // The world's ticks as GameManager runs them: the clock steps and the due block ticks run.
    static void Ticks(World _w, int _n)
    {
        // The ticks run with GameManager.IsGameStarted set; the finally puts back the earlier
        // value even if a tick throws, so the static flag is not left changed for the next fact.
        bool started = GameManager.IsGameStarted;
        GameManager.IsGameStarted = true;
        try
        {
            for (int i = 0; i < _n; i++)
            {
                // worldTime moves on by one before each Tick call, which gets an empty set and
                // null.
                _w.worldTime++;
                _w.GetWBT().Tick(new HashSet<long>(), null);
            }
        }
        finally
        {
            GameManager.IsGameStarted = started;
        }
    }

    /// <summary>
    /// Item stacks of every EntityItem now in the world, in the dictionary's order, so the facts
    /// check counts and membership rather than positions.
    /// </summary>
    static List<ItemStack> Drops(World _w)
    {
        List<ItemStack> list = new List<ItemStack>();
        foreach (Entity e in _w.Entities.Values)
            if (e is EntityItem)
                list.Add(((EntityItem)e).itemStack);
        return list;
    }

    /// <summary>
    /// The position is set before SpawnEntityInWorld, so the player enters the world where the fact
    /// wants it.
    /// </summary>
    static EntityPlayer AddPlayer(World _w, float _x, float _y, float _z)
    {
        EntityPlayer p = new GameObject("Player").AddComponent<EntityPlayer>();
        p.SetPosition(new Vector3(_x, _y, _z));
        _w.SpawnEntityInWorld(p, false);
        return p;
    }

    /// <summary>
    /// The ItemValue registered under the name in the static item list.
    /// </summary>
    static ItemValue I(string _name)
    {
        return ItemClass.GetItem(_name);
    }

    // ---- Jobs ----

    [Fact]
    public void ABlockIsPlacedTurnedByItsRuleWhereItsChecksAllowAndLeavesTheStack()
    {
        // The hand-filled hitInfo stands for a hit on a top face whose free cell is (2, Floor+1,
        // 0); ExecuteUseAction then acts as a use of the held chest stack.
        World w = NewWorld();
        EntityPlayer player = AddPlayer(w, 6.5f, Floor + 1, 0.5f);
        player.inventory.SetSlot(0, new ItemStack(B("chest").ToItemValue(), 2));
        player.inventory.SetHoldingItemIdx(0);
        ItemInventoryData data = player.inventory.holdingItemData;
        data.hitInfo.hit = true;
        data.hitInfo.blockFace = BlockFace.Top;
        data.hitInfo.blockPosOutside = P(2, Floor + 1, 0);
        player.inventory.holdingItem.ExecuteUseAction(data, false);

        // With the player at x=6.5 and the cell at x=2, the chest is expected to carry rotation 3
        // and a LootContainer2, and the stack goes from 2 to 1.
        BlockValue placed = w.GetBlock(2, Floor + 1, 0);
        Assert.Equal(B("chest").type, placed.type);
        Assert.Equal(3, placed.rotation);
        Assert.IsType<LootContainer2>(w.GetTileEntity(P(2, Floor + 1, 0)));
        Assert.Equal(1, player.inventory.holdingItemStack.count);

        // A solid cell refuses the block; a seed needs soil under it.
        data = player.inventory.holdingItemData;
        // The same hitInfo, now aimed at the dirt floor: the dirt stays and the count stays at 1,
        // so a refused placement uses up nothing.
        data.hitInfo.blockPosOutside = P(3, Floor, 0);
        player.inventory.holdingItem.ExecuteUseAction(data, false);
        Assert.Equal(B("dirt"), w.GetBlock(3, Floor, 0));
        Assert.Equal(1, player.inventory.holdingItemStack.count);
        // Floor+2 would sit on air and Floor+1 sits on dirt, so the seed's check fails on the
        // first and passes on the second.
        Assert.False(Block.Blocks[B("cornSeed").type].CanPlaceBlockAt(w, P(2, Floor + 2, 0), B("cornSeed")));
        Assert.True(Block.Blocks[B("cornSeed").type].CanPlaceBlockAt(w, P(4, Floor + 1, 0), B("cornSeed")));

        // A turned sleeping bag whose foot lies over a chunk border takes the foot with it.
        BlockValue bed = B("sleepingBag"), foot = B("sleepingBagFoot");
        bed.rotation = foot.rotation = 1;
        // The stone at x=0 is a marker: clearing the head at x=15 must also clear the foot at
        // x=16, which is in the next chunk, and the marker is asserted to stay.
        w.SetBlockRPC(P(0, Floor + 1, 0), B("stone"));
        w.SetBlockRPC(P(15, Floor + 1, 0), bed);
        w.SetBlockRPC(P(16, Floor + 1, 0), foot);
        w.SetBlockRPC(P(15, Floor + 1, 0), BlockValue.Air);
        Assert.Equal(BlockValue.Air, w.GetBlock(16, Floor + 1, 0));
        Assert.Equal(B("stone"), w.GetBlock(0, Floor + 1, 0));
    }

    [Fact]
    public void DamageBelowTheMaximumIsKeptAndAtItTheBlockBreaksIntoItsDrops()
    {
        World w = NewWorld();
        Vector3i pos = P(1, Floor + 1, 1);
        w.SetBlockRPC(pos, B("stone"));
        Block stone = Block.Blocks[B("stone").type];
        // 10 damage against stone is kept on the block with no drop; a further 5 makes the call
        // return GameConstants.MaxBlockDamage, the cell becomes air and exactly one stone item
        // lies in the world.
        Assert.Equal(10, stone.DamageBlock(w, pos, w.GetBlock(pos), 10f, -1));
        Assert.Equal(10, w.GetBlock(pos).damage);
        Assert.Empty(Drops(w));

        Assert.Equal(GameConstants.MaxBlockDamage, stone.DamageBlock(w, pos, w.GetBlock(pos), 5f, -1));
        Assert.Equal(BlockValue.Air, w.GetBlock(pos));
        ItemStack drop = Assert.Single(Drops(w));
        Assert.Equal(new ItemStack(I("stone"), 1), drop);
    }

    [Fact]
    public void APlantGrowsByTicksInLightAndPlantsGoWhenTheyLoseLightOrSoil()
    {
        World w = NewWorld();
        Vector3i pos = P(0, Floor + 1, 0);
        w.SetBlockRPC(pos, B("cornSeed"));
        Block seed = Block.Blocks[B("cornSeed").type];
        bool sawStage1 = false;
        // OnBlockAdded is called as the growth step, up to 500 times while the cell still holds
        // the seed; sawStage1 records whether a seed state with Meta 1 and Meta2 1 showed up
        // before the seed became corn.
        for (int i = 0; i < 500 && w.GetBlock(pos).type == B("cornSeed").type; i++)
        {
            seed.OnBlockAdded(w, pos, w.GetBlock(pos));
            sawStage1 |= w.GetBlock(pos).type == B("cornSeed").type && w.GetBlock(pos).Meta == 1 && w.GetBlock(pos).Meta2 == 1;
        }
        Assert.True(sawStage1);
        Assert.Equal(B("corn").type, w.GetBlock(pos).type);
        // The grown corn starts with Meta2 at 0.
        Assert.Equal(0, w.GetBlock(pos).Meta2);

        // Without light above nothing grows; a seed that loses its light drops as an item.
        Vector3i pos3 = P(6, Floor + 1, 0);
        w.SetBlockRPC(pos3, B("cornSeed"));
        // Sunlight at Floor+2, just above the seed, is set to zero directly in the chunk, and 200
        // growth calls then leave the seed exactly as it was.
        Chunk c = w.GetChunkFromWorldPos(6, Floor, 0);
        c.setLight(6, Floor + 2, 0, 0, Chunk.LIGHT_TYPE.SUN);
        for (int i = 0; i < 200; i++)
            seed.OnBlockAdded(w, pos3, w.GetBlock(pos3));
        Assert.Equal(B("cornSeed"), w.GetBlock(pos3));
        // Stone is set at Floor+6 and the light at the seed's own cell is set to zero; the next
        // growth call turns the cell to air and leaves one cornSeed item.
        w.SetBlock(P(6, Floor + 6, 0), B("stone"), false, false);
        c.setLight(6, Floor + 1, 0, 0, Chunk.LIGHT_TYPE.SUN);
        seed.OnBlockAdded(w, pos3, w.GetBlock(pos3));
        Assert.Equal(BlockValue.Air, w.GetBlock(pos3));
        Assert.Equal(B("cornSeed").type, Assert.Single(Drops(w)).itemValue.type);

        // Grass whose soil is dug away goes, without a drop.
        Vector3i pos2 = P(3, Floor + 1, 0);
        w.SetBlockRPC(pos2, B("tallGrass"));
        w.SetBlockRPC(pos2 - Vector3i.up, BlockValue.Air);
        Assert.Equal(BlockValue.Air, w.GetBlock(pos2));
        // Drops still holds only the seed item from before, so the grass added none.
        Assert.Single(Drops(w));
    }

    [Fact]
    public void FarmlandIsWetNearWaterDriesTickByTickAndTurnsBackToDirt()
    {
        World w = NewWorld();
        Vector3i pos = P(0, Floor, 0);
        // With water three cells away, the first update gives Meta 7 and Meta2 1.
        w.SetBlockRPC(pos, B("farmland"));
        w.SetBlockRPC(P(3, Floor + 1, 0), B("water"));
        Block farmland = Block.Blocks[B("farmland").type];
        farmland.OnBlockAdded(w, pos, w.GetBlock(pos));
        Assert.Equal(7, w.GetBlock(pos).Meta);
        Assert.Equal(1, w.GetBlock(pos).Meta2);

        // With the water gone, seven updates bring Meta from 7 down to 0 while the cell stays
        // farmland; the eighth turns it into plain dirt.
        w.SetBlockRPC(P(3, Floor + 1, 0), BlockValue.Air);
        for (int i = 0; i < 7; i++)
            farmland.OnBlockAdded(w, pos, w.GetBlock(pos));
        Assert.Equal(B("farmland").type, w.GetBlock(pos).type);
        Assert.Equal(0, w.GetBlock(pos).Meta);
        farmland.OnBlockAdded(w, pos, w.GetBlock(pos));
        Assert.Equal(B("dirt"), w.GetBlock(pos));
    }

    [Fact]
    public void WaterSpreadsByScheduledTicksOneLevelABlockThenSettles()
    {
        World w = NewWorld();
        BlockValue source = B("waterMoving");
        w.SetBlockRPC(P(4, Floor + 1, 4), source);
        Ticks(w, 400);

        // After 400 ticks the source is still water, and along +x the level Meta equals the
        // distance from it, 1 at x=5 up to 7 at x=11, with x=12 left as air.
        Assert.Equal(B("water"), w.GetBlock(4, Floor + 1, 4));
        for (int d = 1; d <= 7; d++)
        {
            BlockValue bv = w.GetBlock(4 + d, Floor + 1, 4);
            Assert.Equal(B("water").type, bv.type);
            Assert.Equal(d, bv.Meta);
        }
        // The diagonal cell (5, 5) has Meta 2, one step in x plus one in z.
        Assert.Equal(B("water").type, w.GetBlock(5, Floor + 1, 5).type);
        Assert.Equal(2, w.GetBlock(5, Floor + 1, 5).Meta);
        Assert.Equal(0, w.GetBlock(12, Floor + 1, 4).type);
    }

    [Fact]
    public void SpikesHurtAndWearWebsSlowAndPadsLaunchWhatTouchesThem()
    {
        World w = NewWorld();
        w.SetBlockRPC(P(0, Floor + 1, 0), B("spikes"));
        w.SetBlockRPC(P(4, Floor + 1, 0), B("web"));
        w.SetBlockRPC(P(8, Floor + 1, 0), B("bouncePad"));
        // One player stands on the spikes; two walk +x, one into the web at x=4 and one in open
        // ground at z=4.5 as the comparison; one is dropped from Floor+2.5 onto the pad.
        EntityPlayer spiked = AddPlayer(w, 0.5f, Floor + 1, 0.5f);
        EntityPlayer webbed = AddPlayer(w, 3f, Floor + 1, 0.5f);
        EntityPlayer open = AddPlayer(w, 3f, Floor + 1, 4.5f);
        EntityPlayer bounced = AddPlayer(w, 8.5f, Floor + 2.5f, 0.5f);
        foreach (EntityPlayer walker in new[] { webbed, open })
        {
            walker.SetRotation(90f, 0f);
            walker.moveForward = 1f;
        }
        // One entity tick costs the spiked player 35 health and turns the spikes into spikesWorn
        // with damage 1.
        int health = spiked.Health;
        w.TickEntities();
        Assert.Equal(health - 35, spiked.Health);
        Assert.Equal(B("spikesWorn").type, w.GetBlock(0, Floor + 1, 0).type);
        Assert.Equal(1, w.GetBlock(0, Floor + 1, 0).damage);

        // Up to 10 ticks are run until the bounced player's upward motion reaches 1; it is then
        // expected to be between 2.5 and 3.
        for (int i = 0; i < 10 && bounced.Motion.y < 1f; i++)
            w.TickEntities();
        Assert.InRange(bounced.Motion.y, 2.5f, 3f);

        // After 5 more ticks a single tick is measured: the webbed player must still move at least
        // 0.05, and no more than 0.6 of the open-ground player's distance in that tick.
        for (int i = 0; i < 5; i++)
            w.TickEntities();
        float webbedX = webbed.position.x, openX = open.position.x;
        w.TickEntities();
        Assert.InRange(webbed.position.x, 3.5f, 5.5f);
        Assert.InRange(webbed.position.x - webbedX, 0.05f, 0.6f * (open.position.x - openX));
    }

    [Fact]
    public void AnExplosiveBlockBlastsItsSurroundingsAndSetsOffTheChargeBeside()
    {
        World w = NewWorld();
        w.SetBlockRPC(P(0, Floor + 1, 0), B("tnt"));
        w.SetBlockRPC(P(1, Floor + 1, 0), B("timedCharge"));
        // 30 damage leaves the tnt in place; the results are checked only after 40 frames of 0.05
        // s, 2 s in all.
        Block.Blocks[B("tnt").type].DamageBlock(w, P(0, Floor + 1, 0), w.GetBlock(0, Floor + 1, 0), 30f, -1);
        Assert.Equal(B("tnt"), w.GetBlock(0, Floor + 1, 0));
        for (int i = 0; i < 40; i++)
            Player.Frame(0.05f);

        Assert.Equal(BlockValue.Air, w.GetBlock(0, Floor + 1, 0));
        Assert.Equal(BlockValue.Air, w.GetBlock(1, Floor + 1, 0));
        // The dirt under the tnt is changed, while dirt at x=9 is left as it was.
        Assert.NotEqual(B("dirt"), w.GetBlock(0, Floor, 0));
        Assert.Equal(B("dirt"), w.GetBlock(9, Floor, 0));
    }

    [Fact]
    public void ALootContainerFillsFromItsListOnFirstOpenAndKeepsItsSlots()
    {
        World w = NewWorld();
        GameManager gm = w.GetGameManager();
        Vector3i pos = P(2, Floor + 1, 2);
        w.SetBlockRPC(pos, B("chest"));
        LootContainer2 chest = (LootContainer2)w.GetTileEntity(pos);
        // The chest is empty until the first server-side open, which fills it and sets bTouched.
        Assert.True(chest.IsEmpty());
        gm.LootContainerOpenedServer(pos.x, pos.y, pos.z, -1, 1);
        Assert.True(chest.bTouched);
        Assert.False(chest.IsEmpty());
        // A copy of the slots is taken so the second open can be shown to leave them unchanged.
        ItemStack[] first = ItemStack.Clone(chest.items);
        gm.LootContainerOpenedServer(pos.x, pos.y, pos.z, -1, 1);
        Assert.Equal(first, chest.items);

        // The slot change is saved with its chunk into a MemoryStream through a buffer of
        // ChunkBlockStore.GetSaveBufferSize bytes, then read back into a new Chunk at
        // Chunk.MAX_VERSION.
        gm.LootContainerSlotChangedServer(chest, 8, new ItemStack(I("stick"), 3), false);
        Chunk c = w.GetChunkFromWorldPos(pos.x, pos.y, pos.z);
        MemoryStream ms = new MemoryStream();
        c.save(new BinaryWriter(ms), new byte[ChunkBlockStore.GetSaveBufferSize()]);
        ms.Position = 0;
        Chunk loaded = new Chunk();
        loaded.load(new BinaryReader(ms), Chunk.MAX_VERSION);
        LootContainer2 kept = (LootContainer2)loaded.GetTileEntity(P(2, Floor + 1, 2));
        Assert.True(kept.bTouched);
        Assert.Equal(new ItemStack(I("stick"), 3), kept.items[8]);
        Assert.Equal(ItemStack.Clone(chest.items), kept.items);
    }

    [Fact]
    public void ASoundEmitterLoopsWhileAPlayerIsInRangeAndSpawnersKeepTheirSettings()
    {
        World w = NewWorld();
        Chunk c = w.GetChunkFromWorldPos(0, 0, 0);
        SoundEmitterBlock emitter = new SoundEmitterBlock(c, P(1, Floor + 1, 1), -1, 5, 3, 1, 2);
        ItemSpawnerBlock spawner = new ItemSpawnerBlock(c, P(5, Floor + 1, 5), -1, I("stick"), 4f);
        c.AddTileEntity(emitter);
        c.AddTileEntity(spawner);
        // The constructor's 5, 3, 1, 2 come back below as audioClip, dXZ, dYm and dYp; the player
        // is 2.5 from the emitter in x, inside dXZ of 3, and the move to x=8.5 puts them 7.5 away.
        EntityPlayer player = AddPlayer(w, 3.5f, Floor + 1, 1.5f);
        emitter.UpdateTick(w);
        Assert.NotNull(GameObject.Find("Sound_" + P(1, Floor + 1, 1)));
        player.SetPosition(new Vector3(8.5f, Floor + 1, 1.5f));
        emitter.UpdateTick(w);
        // After the out-of-range update and one frame, the Sound_ object named after the position
        // is gone.
        Player.Frame(0.05f);
        Assert.Null(GameObject.Find("Sound_" + P(1, Floor + 1, 1)));

        // Two updates of the spawner leave exactly one item in the world.
        spawner.UpdateTick(w);
        spawner.UpdateTick(w);
        Assert.Single(Drops(w));

        // The round trip keeps the emitter's four settings and the spawner's item and duration of
        // 4.
        MemoryStream ms = new MemoryStream();
        c.save(new BinaryWriter(ms), new byte[ChunkBlockStore.GetSaveBufferSize()]);
        ms.Position = 0;
        Chunk loaded = new Chunk();
        loaded.load(new BinaryReader(ms), Chunk.MAX_VERSION);
        SoundEmitterBlock e2 = (SoundEmitterBlock)loaded.GetTileEntity(P(1, Floor + 1, 1));
        Assert.Equal(new[] { 5, 3, 1, 2 }, new[] { e2.audioClip, e2.dXZ, e2.dYm, e2.dYp });
        ItemSpawnerBlock s2 = (ItemSpawnerBlock)loaded.GetTileEntity(P(5, Floor + 1, 5));
        Assert.Equal(I("stick"), s2.itemValueToSpawn);
        Assert.Equal(4f, s2.spawnDuration);
    }

    [Fact]
    public void CraftingFindsTheGridsRecipeAndConsumesItsIngredientsAndTheBagTakesItems()
    {
        WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
        ItemStack[] grid = new ItemStack[9];
        grid[4] = new ItemStack(I("wood"), 3);
        int count;
        // Three wood in the centre slot match planks with a count of 3, and every slot in the grid
        // is empty afterwards.
        Recipe recipe = CraftingManager.GetCraftableRecipe(new CraftingGrid(grid, 3, 3), out count);
        Assert.Equal("planks", recipe.GetName());
        Assert.Equal(3, count);
        Assert.All(grid, s => Assert.True(s.IsEmpty()));

        Player.Reset();
        // A window manager on NGUI, an inactive wdwBag window and an NGuiInvGrid on InvGridBag
        // under it are made, with these names and parents, before the Bag.
        GameObject ui = new GameObject("NGUI");
        ui.AddComponent<NGUIWindowManager>();
        GameObject wdw = new GameObject("wdwBag");
        wdw.transform.parent = ui.transform;
        wdw.SetActive(false);
        GameObject inv = new GameObject("InvGridBag");
        inv.transform.parent = wdw.transform;
        inv.AddComponent<NGuiInvGrid>();
        Bag bag = new Bag();
        Assert.True(bag.AddItem(new ItemStack(I("planks"), 12)));
        Assert.Equal(new ItemStack(I("planks"), 12), bag.GetSlots()[0]);
        // A stack that can't take the whole count stays within its size; the count goes to an empty slot.
        Assert.True(bag.AddItem(new ItemStack(I("planks"), ItemClass.list[I("planks").type].StackNumber - 2)));
        // 12 already in slot 0 plus StackNumber - 2 more would make StackNumber + 10, so slot 0
        // keeps its 12.
        Assert.Equal(new ItemStack(I("planks"), 12), bag.GetSlots()[0]);
    }

    [Fact]
    public void PickingUpGivesTheBlocksItemAndHarvestingACaneReplantsIt()
    {
        World w = NewWorld();
        EntityPlayer player = AddPlayer(w, 0.5f, Floor + 1, 3.5f);
        w.SetBlockRPC(P(0, Floor + 1, 0), B("corn"));
        // Picking up corn clears the cell and puts one cornSeed in inventory slot 0; stone in the
        // floor returns false.
        Assert.True(Block.Blocks[B("corn").type].OnPickedUp(w, P(0, Floor + 1, 0), w.GetBlock(0, Floor + 1, 0), player));
        Assert.Equal(BlockValue.Air, w.GetBlock(0, Floor + 1, 0));
        Assert.Equal(new ItemStack(I("cornSeed"), 1), player.inventory.GetOnInventoryPosition(0));
        Assert.False(Block.Blocks[B("stone").type].OnPickedUp(w, P(0, Floor - 1, 0), B("stone"), player));

        w.SetBlockRPC(P(2, Floor + 1, 0), B("sugarCane"));
        w.SetBlockRPC(P(2, Floor + 2, 0), B("sugarCane"));
        // Picking the upper of two stacked canes puts 2 sugarCane in slot 1, clears the upper cell
        // and leaves the lower cane.
        Assert.True(Block.Blocks[B("sugarCane").type].OnPickedUp(w, P(2, Floor + 2, 0), w.GetBlock(2, Floor + 2, 0), player));
        Assert.Equal(new ItemStack(I("sugarCane"), 2), player.inventory.GetOnInventoryPosition(1));
        Assert.Equal(B("sugarCane").type, w.GetBlock(2, Floor + 1, 0).type);
        Assert.Equal(0, w.GetBlock(2, Floor + 2, 0).type);
    }

    // ---- Rules ----

    [Fact]
    public void GrowthOddsFollowTheChanceAndStagesStopAtTheMaximum()
    {
        World w = NewWorld();
        Vector3i pos = P(0, Floor + 1, 0);
        int[] grown = new int[2];
        string[] names = { "cornSeed", "sapling" };
        for (int k = 0; k < 2; k++)
        {
            Block block = Block.Blocks[B(names[k]).type];
            // Each of the 1100 tries places the block again and runs one growth call, and Meta 1
            // afterwards counts as a growth: 1 in 7 expects about 157 for corn and 1 in 11 about
            // 100 for the sapling.
            for (int i = 0; i < 1100; i++)
            {
                w.SetBlockRPC(pos, B(names[k]));
                block.OnBlockAdded(w, pos, B(names[k]));
                if (w.GetBlock(pos).Meta == 1)
                    grown[k]++;
            }
        }
        // Chance 5: 1 in 7; chance 3: 1 in 11.
        Assert.InRange(grown[0], 110, 210);
        Assert.InRange(grown[1], 65, 135);

        BlockValue done = B("cornSeed");
        done.Meta = 2;
        w.SetBlockRPC(pos, done);
        // A seed already at Meta 2 stays exactly as it is over 100 calls.
        for (int i = 0; i < 100; i++)
            Block.Blocks[done.type].OnBlockAdded(w, pos, done);
        Assert.Equal(done, w.GetBlock(pos));
    }

    [Fact]
    public void TrunksUnderTrunkTakeAThirdAndABadlyHurtTrunkFallsOnItsTick()
    {
        World w = NewWorld();
        w.SetBlockRPC(P(0, Floor + 1, 0), B("treeTrunk"));
        w.SetBlockRPC(P(0, Floor + 2, 0), B("treeTrunk"));
        Block trunk = Block.Blocks[B("treeTrunk").type];
        // With a trunk on top, 9 damage on the lower trunk is kept as 3, a third; 8 on the top
        // trunk is kept in full.
        Assert.Equal(3, trunk.DamageBlock(w, P(0, Floor + 1, 0), w.GetBlock(0, Floor + 1, 0), 9f, -1));
        Assert.Equal(8, trunk.DamageBlock(w, P(0, Floor + 2, 0), w.GetBlock(0, Floor + 2, 0), 8f, -1));
        // The top trunk still has its damage after 19 ticks and is gone on the 20th, leaving one
        // wood while the lower trunk keeps its 3.
        Ticks(w, 19);
        Assert.Equal(8, w.GetBlock(0, Floor + 2, 0).damage);
        Ticks(w, 1);
        Assert.Equal(BlockValue.Air, w.GetBlock(0, Floor + 2, 0));
        Assert.Equal(3, w.GetBlock(0, Floor + 1, 0).damage);
        Assert.Equal(I("wood"), Assert.Single(Drops(w)).itemValue);

        // Once flagged, a trunk under trunk takes the whole damage until its tick.
        w.SetBlockRPC(P(2, Floor + 1, 0), B("treeTrunk"));
        w.SetBlockRPC(P(2, Floor + 2, 0), B("treeTrunk"));
        // 24 damage on the lower trunk gives 8, a third; a further 3 then adds in full, making 11.
        Assert.Equal(8, trunk.DamageBlock(w, P(2, Floor + 1, 0), w.GetBlock(2, Floor + 1, 0), 24f, -1));
        Assert.Equal(11, trunk.DamageBlock(w, P(2, Floor + 1, 0), w.GetBlock(2, Floor + 1, 0), 3f, -1));
    }

    [Fact]
    public void DropsFollowTheBlocksDataAndABrokenChestSpillsItsContents()
    {
        World w = NewWorld();
        Vector3i grass = P(0, Floor + 1, 0), chest = P(3, Floor + 1, 0);
        w.SetBlockRPC(grass, B("grass"));
        w.SetBlockRPC(chest, B("chest"));
        ((LootContainer2)w.GetTileEntity(chest)).UpdateSlot(0, new ItemStack(I("stick"), 5));
        // Both breaks use 100 damage on the BlockValue straight from B rather than the block read
        // from the world.
        Block.Blocks[B("grass").type].DamageBlock(w, grass, B("grass"), 100f, -1);
        Block.Blocks[B("chest").type].DamageBlock(w, chest, B("chest"), 100f, -1);

        // Three drops are expected: dirt from the grass, the chest's five sticks, and 1 to 3
        // planks; the chest's tile entity is gone.
        List<ItemStack> drops = Drops(w);
        Assert.Equal(3, drops.Count);
        Assert.Contains(new ItemStack(I("dirt"), 1), drops);
        Assert.Contains(new ItemStack(I("stick"), 5), drops);
        ItemStack planks = drops.Find(d => d.itemValue.Equals(I("planks")));
        Assert.InRange(planks.count, 1, 3);
        Assert.Null(w.GetTileEntity(chest));
    }

    [Fact]
    public void WaterFlowsTowardTheNearestDropAndFallsIntoIt()
    {
        World w = NewWorld();
        // With the floor dug out at (5, Floor, 4), water from x=4 flows only that way: the cell
        // above the hole gets Meta 1, the hole gets Meta 9, and the cells on the other sides stay
        // air.
        w.SetBlockRPC(P(5, Floor, 4), BlockValue.Air);
        w.SetBlockRPC(P(4, Floor + 1, 4), B("waterMoving"));
        Ticks(w, 200);

        Assert.Equal(B("water").type, w.GetBlock(5, Floor + 1, 4).type);
        Assert.Equal(1, w.GetBlock(5, Floor + 1, 4).Meta);
        Assert.Equal(9, w.GetBlock(5, Floor, 4).Meta);
        Assert.Equal(0, w.GetBlock(3, Floor + 1, 4).type);
        Assert.Equal(0, w.GetBlock(4, Floor + 1, 5).type);

        // A flowing cell with no source dries out, and nothing falls from it into the hole below.
        BlockValue lone = B("waterMoving");
        // A flowing cell at level 3 with no source is ticked one step at a time, up to 200, until
        // it is air; the hole under it is still air afterwards.
        lone.Meta = 3;
        w.SetBlockRPC(P(20, Floor, 20), BlockValue.Air);
        w.SetBlockRPC(P(20, Floor + 1, 20), lone);
        for (int i = 0; i < 200 && w.GetBlock(20, Floor + 1, 20).type != 0; i++)
            Ticks(w, 1);
        Assert.Equal(0, w.GetBlock(20, Floor + 1, 20).type);
        Assert.Equal(0, w.GetBlock(20, Floor, 20).type);
    }

    [Fact]
    public void ExplosionRaysDamageTheNearestBlocksAndStopWithinTheRadius()
    {
        World w = NewWorld();
        // A 9x9x9 stone cube with its centre cell cleared; the explosion starts from the middle of
        // that cell, and the bound below scales its third argument, 3.
        for (int x = -4; x <= 4; x++)
            for (int y = 1; y <= 9; y++)
                for (int z = -4; z <= 4; z++)
                    w.SetBlock(P(x, Floor + y, z), B("stone"), false, false);
        Vector3i centre = P(0, Floor + 5, 0);
        w.SetBlock(centre, BlockValue.Air, false, false);
        Explosion explosion = new Explosion(w, centre.ToVector3() + new Vector3(0.5f, 0.5f, 0.5f), 3, 0, -1);
        explosion.ExplodeBlocks();

        // ChangedBlocks values are put into a map by position so each cell can be looked up.
        Dictionary<Vector3i, BlockValue> changed = new Dictionary<Vector3i, BlockValue>();
        foreach (BlockPosType bpt in explosion.ChangedBlocks.Values)
            changed[bpt.pos] = bpt.blockValue;
        Assert.Equal(BlockValue.Air, changed[centre]);
        // Each neighbour in Vector3i.AllDirections is damaged but not broken.
        foreach (Vector3i dir in Vector3i.AllDirections)
            Assert.InRange(changed[centre + dir].damage, 1, GameConstants.MaxBlockDamage - 1);
        // Stone takes 0.6 of a ray at each step, so a ray along an axis ends in the first block.
        Assert.False(changed.ContainsKey(centre + P(2, 0, 0)));
        // Every changed cell lies within 3 * 1.3 + 2 = 5.9 of the centre.
        foreach (Vector3i p in changed.Keys)
            Assert.True((p - centre).ToVector3().magnitude < 3f * 1.3f + 2f);
    }

    [Fact]
    public void RecipesMatchTheirPositionsLargestFirstAndATooledResultIsMadeOnce()
    {
        WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
        ItemStack[] grid = new ItemStack[9];
        grid[4] = new ItemStack(I("planks"), 2);
        grid[1] = new ItemStack(I("planks"), 2);
        int count;
        // Planks in slots 1 and 4 of the 3x3 grid make 2 sticks; the same pair in slots 4 and 7
        // matches nothing.
        Recipe recipe = CraftingManager.GetCraftableRecipe(new CraftingGrid(grid, 3, 3), out count);
        Assert.Equal("stick", recipe.GetName());
        Assert.Equal(2, count);

        grid = new ItemStack[9];
        grid[4] = new ItemStack(I("planks"), 2);
        grid[7] = new ItemStack(I("planks"), 2);
        Assert.Null(CraftingManager.GetCraftableRecipe(new CraftingGrid(grid, 3, 3), out count));

        grid = new ItemStack[9];
        grid[7] = new ItemStack(I("stone"), 2);
        grid[8] = new ItemStack(I("stone"), 2);
        grid[4] = new ItemStack(I("stick"), 2);
        grid[1] = new ItemStack(I("stick"), 2);
        // Stone in 7 and 8 with sticks in 1 and 4 makes one stoneAxe, and slot 7 keeps 1 of its 2
        // stones.
        recipe = CraftingManager.GetCraftableRecipe(new CraftingGrid(grid, 3, 3), out count);
        Assert.Equal("stoneAxe", recipe.GetName());
        Assert.Equal(1, count);
        Assert.Equal(1, grid[7].count);
    }

    [Fact]
    public void LootDrawsBetweenTheListsCountsWithItemCountsInTheirRanges()
    {
        WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
        UnityEngine.Random.seed = 3;
        // With seed 3, list 1 fills 9 slots 300 times; every length comes out between 2 and 4,
        // both 2 and 3 come up, and each planks stack holds 1 to 5.
        LootContainer list = LootContainer.lootList[1];
        HashSet<int> sizes = new HashSet<int>();
        for (int i = 0; i < 300; i++)
        {
            ItemStack[] items = list.Spawn(9);
            sizes.Add(items.Length);
            foreach (ItemStack s in items)
                if (s.itemValue.Equals(I("planks")))
                    Assert.InRange(s.count, 1, 5);
        }
        Assert.Subset(new HashSet<int> { 2, 3, 4 }, sizes);
        Assert.Contains(2, sizes);
        Assert.Contains(3, sizes);
    }
}
