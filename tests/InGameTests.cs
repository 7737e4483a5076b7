/*
 * Drives the player's game windows through xUnit facts, in two groups. In the first group, each
 * fact runs inside InGame. InGame starts a listen-server game with a local player, hands its
 * GameManager to the fact body, then resets the Player and deletes the save directory. In the
 * second group, the game scene's windows are built by Windows without a running game, or single
 * components (music, camera shake, debug hooks, audio clips) are driven directly. Small helpers
 * find windows, grid slots, held items and list rows, and advance frames. Facts that change config
 * files, prefs, stats or shared objects save the old values first and put them back in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The windows a player uses in a game, as GameManager registers them and the host's game scene
// holds their panels, on a listen server with its local player; then the rules they rest on.
[Collection("Start")]
public class InGameTests
{
    /// <summary>
    /// Sets prefs for a non-dedicated server with a fresh game name and a small chunk view, creates
    /// a persistent ConnectionManager, starts the server, then steps frames until the game reports
    /// started and a GameManager with a local player exists.
    /// </summary>
    internal static GameManager StartClientGame()
    {
        Player.Reset();
        Scenes.RegisterAll();
        GamePrefs.Set(EnumGamePrefs.DedicatedServer, false);
        GamePrefs.Set(EnumGamePrefs.GameWorld, "Default");
        // The "N" format gives 32 hex digits with no dashes, so each started game gets a distinct
        // name.
        GamePrefs.Set(EnumGamePrefs.GameName, "InGame" + Guid.NewGuid().ToString("N"));
        GamePrefs.Set(EnumGamePrefs.OptionsChunksViewDim, 2);
        GamePrefs.Set(EnumGamePrefs.ServerPort, 0);
        GamePrefs.Set(EnumGamePrefs.ControlPanelPort, 0);
        GameObject cm = new GameObject("ConnectionManager");
        cm.AddComponent<ConnectionManager>().IsPersistant = true;
        // Unity keeps DontDestroyOnLoad objects alive across scene loads, so the connection
        // manager outlives the switch into the game scene.
        UnityEngine.Object.DontDestroyOnLoad(cm);
        // Unity's InitializeServer takes the connection count, the listen port and the NAT flag.
        Network.InitializeServer(8, 0, false);
        // Waits at most 3000 frames of 0.02 s game time, sleeping 2 ms of real time each. If the
        // loop runs out with no GameManager, gm is null and reading sessionState throws before the
        // assert can report.
        for (int i = 0; i < 3000 && !(GameManager.IsGameStarted && FindGM() != null && FindGM().sessionState.localPlayer != null); i++)
        {
            Player.Frame(0.02f);
            Thread.Sleep(2);
        }
        GameManager gm = FindGM();
        Assert.NotNull(gm.sessionState.localPlayer);
        return gm;
    }

    /// <summary>
    /// FindObjectOfType returns null when no GameManager is loaded, which the start loop checks
    /// for.
    /// </summary>
    static GameManager FindGM()
    {
        return (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager));
    }

    /// <summary>
    /// The save directory is read once the game has started and before the body runs. It is deleted
    /// recursively in finally, whether the body passes or throws.
    /// </summary>
    internal static void InGame(Action<GameManager> _test)
    {
        GameManager gm = StartClientGame();
        string dir = WorldUtils.GetSaveGameDir();
        try
        {
            _test(gm);
        }
        finally
        {
            Player.Reset();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }
    }

    static Transform Wdw(EnumNGUIWindow _w)
    {
        return NGUIWindowManager.Instance.GetWindow(_w);
    }

    /// <summary>
    /// Find returns null for an unknown child name, so a wrong name surfaces as a
    /// NullReferenceException here rather than a failed assert.
    /// </summary>
    static NGuiInvGrid GridOf(EnumNGUIWindow _w, string _name)
    {
        return Wdw(_w).Find(_name).GetComponent<NGuiInvGrid>();
    }

    /// <summary>
    /// Slots are the children of the grid's GridPanel/UIGrid in index order, so slot i is child i.
    /// </summary>
    static Transform Slot(NGuiInvGrid _grid, int _idx)
    {
        return _grid.transform.Find("GridPanel/UIGrid").GetChild(_idx);
    }

    /// <summary>
    /// Returns null for an empty slot, which callers compare against to tell empty slots from
    /// filled ones.
    /// </summary>
    static GameObject ItemIn(NGuiInvGrid _grid, int _idx)
    {
        NGuiDragAndDropItem item = NGuiDragAndDropContainer.GetDragAndDropItem(Slot(_grid, _idx));
        return item == null ? null : item.gameObject;
    }

    static ItemStack Stack(string _name, int _count)
    {
        return new ItemStack(ItemClass.GetItem(_name), _count);
    }

    /// <summary>
    /// Unlike the start loop, steps frames back to back with no real-time sleep.
    /// </summary>
    static void Frames(int _n)
    {
        for (int i = 0; i < _n; i++)
            Player.Frame(0.02f);
    }

    // ---- Jobs ----

    [Fact]
    public void InventoryStacksMoveSplitMergeSwapAndDropIntoTheWorld()
    {
        InGame(gm =>
        {
            EntityPlayerLocal player = gm.sessionState.localPlayer;
            // Slot 0 is filled before any window opens, and slot 1 only after both grids have
            // existed for two frames.
            player.inventory.SetItem(0, Stack("planks", 5));
            NGUIWindowManager.Instance.Open(EnumNGUIWindow.QuickAccess);
            gm.windowManager.Open(EnumNGUIWindow.Bag.ToString(), false);
            Frames(2);
            player.inventory.SetItem(1, Stack("stick", 2));
            NGuiInvGrid qa = GridOf(EnumNGUIWindow.QuickAccess, "InvGridQuickAccess");
            NGuiInvGrid bag = GridOf(EnumNGUIWindow.Bag, "InvGridBag");
            // The toolbelt grid mirrors the player's inventory, so its slot 0 shows the 5 planks.
            Assert.Equal(5, qa.GetItemStack()[0].count);

            // Right click picks up half, left click on an empty bag slot puts it all there.
            Assert.True(UICamera.Click(ItemIn(qa, 0), -2));
            // NGUI uses -1 for the left button and -2 for the right. Right-clicking 5 planks lifts
            // 2 and leaves 3, which the next two asserts read back from slot 0 and bag slot 3.
            Assert.True(UICamera.Click(Slot(bag, 3).gameObject, -1));
            Assert.Equal(3, player.inventory.GetOnInventoryPosition(0).count);
            Assert.Equal(2, bag.GetItemStack()[3].count);

            // Equal types merge; different types swap, the swapped stack stays in the hand.
            Assert.True(UICamera.Click(ItemIn(bag, 3), -1));
            // Dropping the 2 lifted planks on the 3 left in slot 0 makes 5 again.
            Assert.True(UICamera.Click(Slot(qa, 0).gameObject, -1));
            Assert.Equal(5, player.inventory.GetOnInventoryPosition(0).count);
            Assert.True(UICamera.Click(ItemIn(qa, 1), -1));
            // Sticks dropped on planks swap places: slot 0 now holds the sticks and the hand holds
            // all 5 planks.
            Assert.True(UICamera.Click(Slot(qa, 0).gameObject, -1));
            Assert.Equal(ItemClass.GetItem("stick"), player.inventory.GetOnInventoryPosition(0).itemValue);
            Assert.Equal(ItemClass.GetItem("planks"), NGuiDragAndDropItemRoot.item.itemStack.itemValue);

            // Released over the world, the held stack drops as an item entity.
            int before = gm.World.Entities.Count;
            // The DropInWorld object stands for the world under the UI. Clicking it empties the
            // hand and adds exactly one entity, an item holding the 5 planks.
            Assert.True(UICamera.Click(NGUIWindowManager.Instance.transform.Find("DropInWorld").gameObject, -1));
            Assert.Null(NGuiDragAndDropItemRoot.item);
            Assert.Contains(gm.World.Entities.Values, e => e is EntityItem && ((EntityItem)e).itemStack.count == 5);
            Assert.Equal(before + 1, gm.World.Entities.Count);

            // The highlight follows the held slot.
            Transform highlight = Wdw(EnumNGUIWindow.QuickAccess).Find("Highlight");
            float x0 = highlight.localPosition.x;
            player.inventory.SetHoldingItemIdx(3);
            Frames(1);
            // The highlight moves 127 units per slot, so holding slot 3 puts it at x0 + 381,
            // compared to 3 decimal places.
            Assert.Equal(x0 + 3 * 127f, highlight.localPosition.x, 3);
        });
    }

    [Fact]
    public void CraftingShowsTheResultAndTakingItConsumesTheIngredients()
    {
        InGame(gm =>
        {
            // Switching the crafting window on also opens the bag, and switching it off again
            // closes the bag (checked at the end).
            gm.windowManager.SwitchVisible(CraftingWindow2.CraftingWindowName);
            Assert.True(gm.windowManager.IsWindowOpen(EnumNGUIWindow.Bag.ToString()));
            NGuiInvGrid bag = GridOf(EnumNGUIWindow.Bag, "InvGridBag");
            NGuiInvGrid grid = GridOf(EnumNGUIWindow.Crafting, "InvGridCrafting");
            NGuiInvGrid crafted = GridOf(EnumNGUIWindow.Crafting, "InvGridCrafted");
            NGuiList list = Wdw(EnumNGUIWindow.Crafting).Find("ListCraftable").GetComponent<NGuiList>();
            Assert.True(gm.sessionState.localPlayer.bag.AddItem(Stack("wood", 3)));
            // With 3 wood in the bag, planks is the only craftable recipe.
            Assert.Equal(new[] { "planks" }, Texts(list));

            UICamera.Click(ItemIn(bag, 0), -1);
            // Left-clicking bag slot 0 lifted all 3 wood. Right-clicking grid slot 4 places 1 of
            // them, and the result slot shows 4 planks. The next click returns the other 2 wood to
            // bag slot 0.
            Assert.True(UICamera.Click(Slot(grid, 4).gameObject, -2));
            Assert.Equal(Stack("planks", 4), crafted.GetItemStack()[0]);
            UICamera.Click(Slot(bag, 0).gameObject, -1);

            // Taking the result consumes the single wood on slot 4, leaving it empty.
            Assert.True(UICamera.Click(ItemIn(crafted, 0), -1));
            Assert.True(grid.GetItemStack()[4].IsEmpty());
            UICamera.Click(Slot(bag, 1).gameObject, -1);
            Assert.Equal(Stack("planks", 4), bag.GetItemStack()[1]);
            // Planks now lie in the bag, so stick becomes craftable too, and the list stays in
            // name order.
            Assert.Equal(new[] { "planks", "stick" }, Texts(list));

            // With the bag and toolbelt full, picking a recipe leaves what lies on the crafting grid.
            NGuiInvGrid qa = GridOf(EnumNGUIWindow.QuickAccess, "InvGridQuickAccess");
            // Fills every bag and toolbelt slot with a full stack of its item's StackNumber, so
            // nothing crafted has room to go.
            bag.SetContent(Enumerable.Repeat(Stack("stone", ItemClass.list[ItemClass.GetItem("stone").type].StackNumber), bag.GetItemStack().Length).ToArray());
            qa.SetContent(Enumerable.Repeat(Stack("wood", ItemClass.list[ItemClass.GetItem("wood").type].StackNumber), qa.GetItemStack().Length).ToArray());
            grid.AddItemStack(Stack("torch", 1));
            Assert.True(UICamera.Click(Row(list, "planks")));
            // Picking a recipe with no free space keeps the torch already on the crafting grid
            // instead of clearing it.
            Assert.Contains(Stack("torch", 1), grid.GetItemStack());
            gm.windowManager.SwitchVisible(CraftingWindow2.CraftingWindowName);
            Assert.False(gm.windowManager.IsWindowOpen(EnumNGUIWindow.Bag.ToString()));
        });
    }

    [Fact]
    public void RecipeEditorSavesTheRecipesFile()
    {
        InGame(gm =>
        {
            string file = GameUtils.GetGamePath("Data/Config") + "/recipes.xml";
            // The file text and a copy of the planks ingredients are taken before editing; both
            // are put back in finally.
            string saved = File.ReadAllText(file);
            Recipe planks = CraftingManager.GetRecipes("planks")[0];
            Dictionary<Vector2i, ItemStack> ingredients = new Dictionary<Vector2i, ItemStack>(planks.ingredients);
            try
            {
                // With isEditor set, the crafting switch brings up the editor's recipe list, whose
                // first row is the "<new item>" entry.
                gm.World.isEditor = true;
                gm.windowManager.SwitchVisible(CraftingWindow2.CraftingWindowName);
                NGuiList list = Wdw(EnumNGUIWindow.CraftingEditor).Find("ListRecipes").GetComponent<NGuiList>();
                Assert.Equal("<new item>", Texts(list)[0]);
                Assert.True(UICamera.Click(Row(list, "planks")));
                NGuiInvGrid grid = GridOf(EnumNGUIWindow.CraftingEditor, "InvGridCrafting");
                // Selecting planks loads its ingredients onto the editor grid, with its wood on
                // slot 4.
                Assert.Equal(Stack("wood", 1), grid.GetItemStack()[4]);
                gm.sessionState.localPlayer.bag.AddItem(Stack("stick", 1));
                UICamera.Click(ItemIn(GridOf(EnumNGUIWindow.Bag, "InvGridBag"), 0), -1);
                UICamera.Click(Slot(grid, 0).gameObject, -1);
                Assert.True(UICamera.Click(Wdw(EnumNGUIWindow.CraftingEditor).Find("btnSave").gameObject));
                // The stick placed on grid slot 0 is written with x -1 and y -1.
                Assert.Contains("<ingredient name=\"stick\" x=\"-1\" y=\"-1\" count=\"1\"/>", File.ReadAllText(file));
            }
            finally
            {
                File.WriteAllText(file, saved);
                // Refills the shared Recipe object from the copy taken before editing, so later
                // facts see planks made from its original ingredients.
                planks.ingredients.Clear();
                foreach (KeyValuePair<Vector2i, ItemStack> kv in ingredients)
                    planks.ingredients.Add(kv.Key, kv.Value);
            }
        });
    }

    [Fact]
    public void LootOpensWithItsItemsTakeAllMovesThemToTheBagAndClosingTellsTheServer()
    {
        InGame(gm =>
        {
            Vector3i pos = new Vector3i(2, 200, 3);
            gm.World.SetBlockRPC(pos, Block.FindBlock("chest"));
            // Sets destroy-on-close on entry 1 of the loot list, so closing the chest removes its
            // block. The flag is cleared in finally.
            LootContainer.lootList[1].bDestroyOnClose = true;
            try
            {
                gm.LootContainerOpenedServer(pos.x, pos.y, pos.z, -1, gm.sessionState.localClientId);
                // Opening the loot container on the server opens the window registered under
                // CraftingWindow.WindowName for the local client.
                Assert.True(gm.windowManager.IsWindowOpen(CraftingWindow.WindowName));
                LootContainer2 te = (LootContainer2)gm.World.GetTileEntity(pos);
                NGuiInvGrid loot = GridOf(EnumNGUIWindow.LootContainer, "InvGridLootContainer");
                int total = 0;
                // Adds up every stack and checks that each slot shows an item exactly when its
                // stack is not empty.
                for (int i = 0; i < te.items.Length; i++)
                {
                    total += te.items[i].count;
                    Assert.Equal(te.items[i].IsEmpty(), ItemIn(loot, i) == null);
                }
                // A positive total makes the later bag comparison meaningful.
                Assert.True(total > 0);

                Assert.True(UICamera.Click(Wdw(EnumNGUIWindow.LootContainer).Find("btnTakeAll").gameObject));
                Assert.True(te.IsEmpty());
                int inBag = 0;
                foreach (ItemStack s in GridOf(EnumNGUIWindow.Bag, "InvGridBag").GetItemStack())
                    inBag += s.count;
                // Take All empties the container and moves every item into the bag, so the bag's
                // item count equals the loot total.
                Assert.Equal(total, inBag);
                // After 20 frames, the window has closed and the destroy-on-close chest block
                // reads type 0.
                Frames(20);
                Assert.False(gm.windowManager.IsWindowOpen(CraftingWindow.WindowName));
                Assert.Equal(0, gm.World.GetBlock(pos).type);
            }
            finally
            {
                LootContainer.lootList[1].bDestroyOnClose = false;
            }
        });
    }

    [Fact]
    public void CreativeMenuPagesAllHoldableItemsSearchFiltersAndAChangedGroupIsSaved()
    {
        InGame(gm =>
        {
            // Saves the building group file so that the group change written on close can be
            // undone in finally.
            string file = GameUtils.GetGamePath("Data/Config/Groups") + "/groupBuilding.xml";
            string saved = File.ReadAllText(file);
            try
            {
                gm.windowManager.SwitchVisible(CreativeMenuWindow.CreativeMenuWindowName);
                Transform wdw = Wdw(EnumNGUIWindow.CreativeMenu);
                NGuiInvGridCreativeMenu items = wdw.Find("InvGridItems").GetComponent<NGuiInvGridCreativeMenu>();
                ItemStack[] all = items.GetItemStack();
                // The unfiltered grid holds every block and every item once, as stacks such as 64
                // sticks, and none that the player cannot hold.
                Assert.Equal(items.GetAllBlocks().Length + items.GetAllItems().Length, all.Length);
                Assert.Contains(Stack("stick", 64), all);
                Assert.DoesNotContain(all, s => !ItemClass.list[s.itemValue.type].CanHold());
                Assert.True(UICamera.Click(wdw.Find("btnPage1").gameObject));
                Assert.Equal(1, items.GetPage());

                wdw.Find("edtSearch").GetComponent<UIInput>().Insert("plank");
                // Typing "plank" into the search field leaves only stacks whose item name is
                // planks.
                Assert.All(items.GetItemStack(), s => Assert.Equal("planks", ItemClass.list[s.itemValue.type].GetItemName(s.itemValue)));

                NGuiList groups = wdw.Find("ListGroups").GetComponent<NGuiList>();
                // The three bracketed entries come first, followed by the groups read from files.
                Assert.Equal(new[] { "[All]", "[All Blocks]", "[All Items]", "Building" }, Texts(groups));
                Assert.True(UICamera.Click(Row(groups, "Building")));
                // The Building group puts torch on slot 8, matching the index in the group file
                // test below.
                Assert.Equal(ItemClass.GetItem("torch"), items.GetItemStack()[8].itemValue);
                // Lifts the stack on slot 0 (stone in this group) and, with add-blocks checked,
                // drops a copy on slot 5. Closing the menu saves the group with stone at col 5,
                // row 0.
                UICamera.Click(ItemIn(items, 0), -1);
                wdw.Find("cbxAddBlocks").GetComponent<UICheckbox>().isChecked = true;
                UICamera.Click(Slot(items, 5).gameObject, -1);
                gm.windowManager.SwitchVisible(CreativeMenuWindow.CreativeMenuWindowName);
                Assert.Contains("<item name=\"stone\" col=\"5\" row=\"0\"/>", File.ReadAllText(file));
            }
            finally
            {
                File.WriteAllText(file, saved);
            }
        });
    }

    [Fact]
    public void MapShowsExploredSpawnPointsAndPlayersAndTheSelectedPointIsTheSpawnPoint()
    {
        InGame(gm =>
        {
            EntityPlayerLocal player = gm.sessionState.localPlayer;
            Chunk far = null;
            // Picks the cached chunk whose world position lies farthest from the player, by
            // squared distance.
            foreach (Chunk c in gm.World.ChunkCache.GetChunkArray())
                if (far == null || (c.GetWorldPos().ToVector3() - player.position).sqrMagnitude > (far.GetWorldPos().ToVector3() - player.position).sqrMagnitude)
                    far = c;
            Vector3i start = far.GetWorldPos() + new Vector3i(8, 70, 8);
            player.SpawnPoints.Add(new Vector3i(-300, 65, 200));
            gm.windowManager.SwitchVisible(EnumNGUIWindow.Map.ToString());
            Frames(2);
            Transform sprites = Wdw(EnumNGUIWindow.Map).Find("Sprites");
            NGuiMap map = Wdw(EnumNGUIWindow.Map).GetComponent<NGuiMap>();
            float r = NGuiDragAndDropItemRoot.GetPixelRatioFactor(NGuiDragAndDropItemRoot.uiRoot);
            // Converts a sprite's local UI position to screen pixels by dividing by the UI pixel
            // ratio and offsetting from the screen centre. It then holds the left button for one
            // frame and releases it for the next.
            Action<string> click = icon =>
            {
                Vector3 p = sprites.Find(icon).localPosition;
                Input.SetMousePosition(new Vector3(p.x / r + Screen.width / 2f, p.y / r + Screen.height / 2f, 0f));
                Input.SetKey(KeyCode.Mouse0, true);
                Frames(1);
                Input.SetKey(KeyCode.Mouse0, false);
                Frames(1);
            };
            // A click on the player's own icon selects no spawn point.
            click("MapSprite(Clone)");
            // The selected spawn point stays the player's own point at -300, 65, 200.
            Assert.Equal(new Vector3(-300f, 65f, 200f), map.GetSpawnPoint().position);

            gm.World.MainChunkCluster.Add(new SpawnPoint(start, 0f));
            gm.World.MainChunkCluster.Add(new SpawnPoint(new Vector3i(5000, 70, 5000), 0f));
            Frames(1);
            // After one frame the map holds three sprites, and adding points does not change the
            // selection; only the click on the starting-point icon does.
            Assert.Equal(3, sprites.childCount);
            Assert.Equal(new Vector3(-300f, 65f, 200f), map.GetSpawnPoint().position);
            click("MapSpriteStartingPoint(Clone)");
            // The selected position is the centre of the block in x and z: start plus 0.5 on each
            // of those axes.
            Assert.Equal(start.ToVector3() + new Vector3(0.5f, 0f, 0.5f), map.GetSpawnPoint().position);
        });
    }

    [Fact]
    public void ScoreboardListsPlayersByScoreAndCountsDownToTheNextRound()
    {
        InGame(gm =>
        {
            // GameState is saved first because the fact sets it to 2 to show the next-round
            // countdown; finally restores it.
            int state = GameStats.GetInt(EnumGameStats.GameState);
            try
            {
                EntityPlayer other = new GameObject("Other").AddComponent<EntityPlayer>();
                gm.World.SpawnEntityInWorld(other, false);
                other.EntityName = "Bob";
                other.Score = 50;
                other.KilledZombies = 3;
                other.pingToServer = 42;
                gm.sessionState.localPlayer.EntityName = "Me";
                gm.sessionState.localPlayer.Score = 10;
                GameStats.Set(EnumGameStats.GameState, 2);
                GameStats.Set(EnumGameStats.TimeLimitThisRound, 7);
                gm.windowManager.Open(EnumNGUIWindow.ScoreBoard.ToString(), false);
                Frames(10);
                Transform wdw = Wdw(EnumNGUIWindow.ScoreBoard);
                Assert.StartsWith("Next Round in ", wdw.Find("lblTimeout").GetComponent<UILabel>().text);
                Transform rows = wdw.Find("ScoreList");
                // Rows are ordered by score, highest first, so Bob (50) fills row 0 and the local
                // player (10) fills row 1, numbered "2.".
                Assert.Equal(2, rows.childCount);
                Func<int, string, string> cell = (i, c) => rows.GetChild(i).Find(c).GetComponent<UILabel>().text;
                Assert.Equal(new[] { "Bob", "50", "3", "42" }, new[] { cell(0, "Name"), cell(0, "Score"), cell(0, "ZombiesKilled"), cell(0, "Ping") });
                Assert.Equal(new[] { "Me", "10", "2." }, new[] { cell(1, "Name"), cell(1, "Score"), cell(1, "Number") });
            }
            finally
            {
                GameStats.Set(EnumGameStats.GameState, state);
            }
        });
    }

    [Fact]
    public void DecalAndTileEntityWindowsEditWhatTheyTarget()
    {
        InGame(gm =>
        {
            Vector3i pos = new Vector3i(2, 200, 3);
            BlockValue bv = Block.FindBlock("stone");
            bv.hasDecal = true;
            bv.decalTexture = 3;
            gm.World.SetBlockRPC(pos, bv);
            DecalWindow w = (DecalWindow)gm.windowManager.GetWindow(DecalWindow.DecalWindowName);
            w.SetTarget(pos, BlockFace.East);
            // The target block and face must be set before opening, since OK writes the decal onto
            // that target.
            gm.windowManager.Open(w, true);
            // The "Ok" button reads as pressed during the next frame's GUI pass, which applies the
            // edit and closes the window.
            GUI.pressButton = "Ok";
            Frames(1);
            Assert.False(w.IsOpen);
            BlockValue now = gm.World.GetBlock(pos);
            Assert.Equal(BlockFace.East, now.decalFace);
            // The face becomes East, while the decal texture already on the block stays 3.
            Assert.Equal(3, now.decalTexture);

            Chunk chunk = gm.World.ChunkCache.GetChunkArray()[0];
            SoundEmitterBlock emitter = new SoundEmitterBlock(chunk, new Vector3i(1, 100, 1), -1, 0, 5, 2, 3);
            ItemSpawnerBlock spawner = new ItemSpawnerBlock(chunk, new Vector3i(2, 100, 1), -1, ItemClass.GetItem("stick"), 30f);
            TileEntityEditWindow te = (TileEntityEditWindow)gm.windowManager.GetWindow(TileEntityEditWindow.TileEntityEditWindowName);
            try
            {
                // Replaces typed field text: "5" becomes "12", "2" becomes "4", "30" becomes "45",
                // and any other text is kept. So the emitter's ranges 5, 2, 3 become 12, 4, 3, and
                // the spawner's duration 30 becomes 45. The hook is cleared in finally.
                GUILayout.typeText = t => t == "5" ? "12" : (t == "2" ? "4" : (t == "30" ? "45" : t));
                foreach (TileEntity target in new TileEntity[] { emitter, spawner })
                {
                    te.SetTarget(target);
                    gm.windowManager.Open(te, true);
                    GUI.pressButton = "Ok";
                    Frames(1);
                    Assert.False(te.IsOpen);
                }
            }
            finally
            {
                GUILayout.typeText = null;
            }
            Assert.Equal(new[] { 12, 4, 3 }, new[] { emitter.rangeXZ, emitter.rangeYMinus, emitter.rangeYPlus });
            Assert.Equal(45f, spawner.spawnDuration);
        });
    }

    [Fact]
    public void ClickSoundPlaysThroughTheLocalPlayerAndSkyBorderAndChunkLayersFollowTheWorld()
    {
        InGame(gm =>
        {
            // The click sound is played through the local audio source, whose last one-shot is
            // checked by name.
            AudioManager.PlayButtonClick();
            Assert.Equal("buttonclick", AudioManager.currentLocalAudioSource.lastOneShot.name);
            Assert.NotNull(GameObject.Find("PlaneGround"));
            Assert.NotNull(GameObject.Find("Sky/PlaneSky"));

            WorldGameObject wgo = (WorldGameObject)UnityEngine.Object.FindObjectOfType(typeof(WorldGameObject));
            // Colliders laid for a 1024 by 1024 area put the west water plane at x -100, centred
            // at z 512, with the ground plane 12 below water level.
            wgo.SetColliders(0f, 0f, 1024f, 1024f, 200f, 0f);
            Transform west = GameObject.Find("BorderPlanes/WaterPlaneW").transform;
            Assert.Equal(new Vector3(-100f, WorldAccess.WaterLevel, 512f), west.position);
            Assert.Equal(new Vector3(20f, 1f, 142.4f), west.localScale);
            Assert.Equal(WorldAccess.WaterLevel - 12, GameObject.Find("BorderPlanes/WaterPlaneNGround").transform.position.y);
            World bounded = new World(null, null, new WorldChunkCache(), null, false);
            bounded.ChunkMinPos = new Vector2i(-2, -2);
            bounded.ChunkMaxPos = new Vector2i(1, 1);
            // Chunks -2 to 1 span four chunks per axis, 64 blocks at the 16 per chunk used below,
            // and the border cube's x and z scale reads 63.99.
            wgo.CreateLevelBorderBox(bounded);
            Assert.Equal(new Vector3(63.99f, 500f, 63.99f), GameObject.Find("BorderCube").transform.localScale);

            // Chunk layers by distance from the player's chunk: a chunk 7 away keeps only its far layers.
            ChunkGameObject shown = null;
            // Waits up to 1000 frames, sleeping 2 ms each, until the chunk manager displays at
            // least one chunk object, then takes the last one listed.
            for (int i = 0; i < 1000 && gm.m_ChunkManager.GetDisplayedGameObjects().Count == 0; i++)
            {
                Player.Frame(0.02f);
                Thread.Sleep(2);
            }
            foreach (ChunkGameObject cgo in gm.m_ChunkManager.GetDisplayedGameObjects())
                shown = cgo;
            Chunk chunk = shown.chunk;
            // Swaps in a blank chunk placed 7 chunks east of the player's chunk, so the layer
            // choice for that distance can run on a real chunk object.
            shown.chunk = new Chunk();
            shown.chunk.X = (int)gm.sessionState.localPlayer.position.x / 16 + 7;
            shown.chunk.Z = (int)gm.sessionState.localPlayer.position.z / 16;
            for (int i = 0; i < 60; i++)
            {
                Player.Frame(0.02f);
                Thread.Sleep(20);
            }
            bool[] on = Array.ConvertAll(new[] { AtlasRegistry.TransparentIndex, AtlasRegistry.GrassIndex, AtlasRegistry.AlphaCutIndex, AtlasRegistry.ModelsIndex }, i => shown.m_MeshesGO[i].activeSelf);
            // The original chunk is put back before asserting, so a failing assert does not leave
            // the swapped chunk in place.
            shown.chunk = chunk;
            Assert.Equal(new[] { false, false, true, true }, on);
        });
    }

    static string[] Texts(NGuiList _list)
    {
        return Array.ConvertAll(_list.GetContent(), i => i.text);
    }

    /// <summary>
    /// Rows are matched on their receiver's text. Null is returned when no row has that text.
    /// </summary>
    static GameObject Row(NGuiList _list, string _text)
    {
        foreach (Transform row in _list.transform.Find("GridPanel/UIGrid"))
            if (row.GetComponent<NGuiListEventReceiver>().text == _text)
                return row.gameObject;
        return null;
    }

    // ---- Rules, on the game scene's windows without a game ----

    static NGUIWindowManager Windows()
    {
        // Builds the game windows under a new UI root with 9-element texture arrays for static
        // data, then returns the window manager singleton.
        WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
        Player.Reset();
        GameWindows.Build(new GameObject("UI Root"));
        return NGUIWindowManager.Instance;
    }

    /// <summary>
    /// Logs removals as "-index" and additions as "+index:count", in the order the grid reports
    /// them.
    /// </summary>
    class Recorder : IInvGridChangedListener
    {
        public List<string> Events = new List<string>();
        public void OnInvGridItemRemoved(NGuiInvGrid _invGrid, int _idx, ItemStack _itemStack) { Events.Add("-" + _idx); }
        public void OnInvGridItemAdded(NGuiInvGrid _invGrid, int _idx, ItemStack _itemStack) { Events.Add("+" + _idx + ":" + _itemStack.count); }
    }

    [Fact]
    public void DragAndDropSplitsPutsOneOrHalfSwapsQuickTakesAndSkipsUndroppableGrids()
    {
        NGUIWindowManager nwm = Windows();
        NGuiInvGrid qa = GridOf(EnumNGUIWindow.QuickAccess, "InvGridQuickAccess");
        nwm.Open(EnumNGUIWindow.Bag);
        NGuiInvGrid bag = GridOf(EnumNGUIWindow.Bag, "InvGridBag");
        Recorder rec = new Recorder();
        bag.AddChangeListener(rec);
        ItemStack[] content = new ItemStack[32];
        content[0] = Stack("planks", 5);
        content[2] = Stack("stick", 3);
        content[4] = Stack("wood", 8);
        bag.SetContent(content);

        // Right-clicking 5 planks lifts 2, and the grid reports slot 0 removed and re-added with
        // 3.
        UICamera.Click(ItemIn(bag, 0), -2);
        Assert.Equal(2, NGuiDragAndDropItemRoot.item.itemStack.count);
        UICamera.Click(Slot(bag, 1).gameObject, -2);
        Input.SetKey(KeyCode.LeftShift, true);
        // A right click on empty slot 1 puts one plank there. A shift right click then puts the
        // rest, making 2 and emptying the hand.
        UICamera.Click(Slot(bag, 1).gameObject, -2);
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.Null(NGuiDragAndDropItemRoot.item);
        Assert.Equal(new[] { "-0", "+0:3", "+1:1", "+1:2" }, rec.Events.ToArray());
        Assert.Equal(new[] { 3, 2 }, new[] { bag.GetItemStack()[0].count, bag.GetItemStack()[1].count });

        UICamera.Click(ItemIn(bag, 2), -1);
        // Dropping held sticks on planks swaps them, leaving 3 planks in the hand, which are put
        // into the emptied slot 2.
        UICamera.Click(Slot(bag, 0).gameObject, -1);
        Assert.Equal(Stack("stick", 3), bag.GetItemStack()[0]);
        Assert.Equal(Stack("planks", 3), NGuiDragAndDropItemRoot.item.itemStack);
        UICamera.Click(Slot(bag, 2).gameObject, -1);

        bag.IsDropable = false;
        UICamera.Click(ItemIn(bag, 1), -2);
        Assert.Equal(2, NGuiDragAndDropItemRoot.item.itemStack.count);
        // With IsDropable off, the lifted stack of 2 cannot be clicked back down. It lands only
        // once the flag is restored and slot colliders are turned on again.
        Assert.False(UICamera.Click(Slot(bag, 1).gameObject, -1));
        bag.IsDropable = true;
        NGuiInvGrid.EnableSlotColliders(true);
        Assert.True(UICamera.Click(Slot(bag, 1).gameObject, -1));

        Input.SetKey(KeyCode.LeftShift, true);
        // A shift left click quick-moves the 8 wood from bag slot 4 to the first toolbelt slot.
        UICamera.Click(ItemIn(bag, 4), -1);
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.True(bag.GetItemStack()[4].IsEmpty());
        Assert.Equal(Stack("wood", 8), qa.GetItemStack()[0]);
    }

    [Fact]
    public void CraftableListCountsBagToolbeltAndHeldStackTogetherOnceEachSorted()
    {
        NGUIWindowManager nwm = Windows();
        NGuiInvGrid bag = GridOf(EnumNGUIWindow.Bag, "InvGridBag");
        NGuiInvGrid qa = GridOf(EnumNGUIWindow.QuickAccess, "InvGridQuickAccess");
        nwm.Open(EnumNGUIWindow.Bag);
        nwm.Open(EnumNGUIWindow.Crafting);
        NGuiList list = Wdw(EnumNGUIWindow.Crafting).Find("ListCraftable").GetComponent<NGuiList>();
        Assert.Empty(Texts(list));
        bag.AddItemStack(Stack("wood", 1));
        qa.AddItemStack(Stack("planks", 1));
        // Wood in the bag and one plank on the toolbelt allow only planks. A second plank in the
        // bag adds stick, so counts from both grids are combined.
        Assert.Equal(new[] { "planks" }, Texts(list));
        bag.AddItemStack(Stack("planks", 1));
        Assert.Equal(new[] { "planks", "stick" }, Texts(list));

        UICamera.Click(ItemIn(bag, 1), -1);
        // Lifting the bag plank into the hand keeps stick listed: the held stack is counted, once.
        Assert.Equal(new[] { "planks", "stick" }, Texts(list));
        qa.SetContent(new ItemStack[Inventory.SlotCount]);
        bag.AddItemStack(Stack("stone", 1));
        // With the toolbelt cleared, only the held plank remains, so stick drops out once the bag
        // changes again.
        Assert.Equal(new[] { "planks" }, Texts(list));
    }

    [Fact]
    public void GroupFilesPlaceItemsBySlotAndWriteBackWhatTheyRead()
    {
        WorldStaticData.Init(false, new Texture2D[9], new Texture2D[9], null);
        // Reads the group with 8 columns and 3 rows, so slot index = row × 8 + col. Torch on slot
        // 8 is written as col 0, row 1, and stick added at 12 as col 4, row 1.
        GroupBlock g = GroupBlock.FromXml("groupBuilding.xml", 8, 3);
        Assert.Equal("Building", g.name);
        Assert.False(g.bDirty);
        Assert.Equal(9, g.items.Count);
        Assert.Equal(new[] { "stone", "dirt", "planks" }, g.items.GetRange(0, 3).ConvertAll(iv => ItemClass.list[iv.type].GetItemName(iv)).ToArray());
        Assert.Equal(ItemValue.None, g.items[5]);
        Assert.Equal(ItemClass.GetItem("torch"), g.items[8]);
        Assert.Contains("<item name=\"torch\" col=\"0\" row=\"1\"/>", g.ToXml());
        g.AddBlock(ItemClass.GetItem("stick"), 12);
        Assert.True(g.bDirty);
        Assert.Contains("<item name=\"stick\" col=\"4\" row=\"1\"/>", g.ToXml());
    }

    [Fact]
    public void MusicFadesInOutsideRoundsOutDuringThemAndFollowsTheVolumeSetting()
    {
        Player.Reset();
        // Keeps the three changed values as boxed objects so that finally can put them back.
        object[] old = { GamePrefs.GetFloat(EnumGamePrefs.OptionsMusicVolumeLevel), GameStats.GetInt(EnumGameStats.GameState), GamePrefs.GetBool(EnumGamePrefs.DedicatedServer) };
        try
        {
            GamePrefs.Set(EnumGamePrefs.DedicatedServer, false);
            GameManager.IsDedicatedServer = false;
            GamePrefs.Set(EnumGamePrefs.OptionsMusicVolumeLevel, 0.5f);
            GameStats.Set(EnumGameStats.GameState, 0);
            BackgroundMusicMono music = new GameObject("Music").AddComponent<BackgroundMusicMono>();
            List<float> volumes = new List<float>();
            for (int i = 0; i < 3; i++)
            {
                Player.Frame(1f);
                volumes.Add(music.audio.volume);
            }
            GameStats.Set(EnumGameStats.GameState, 1);
            Player.Frame(1f);
            volumes.Add(music.audio.volume);
            // Outside a round (GameState 0), the volume for a 0.5 setting goes 0.125, 0.2, 0.2
            // over three one-second frames. Once GameState is 1, it drops to 0.1875.
            Assert.Equal(new[] { 0.125f, 0.2f, 0.2f, 0.1875f }, volumes.ConvertAll(v => (float)Math.Round(v, 4)).ToArray());
            GamePrefs.Set(EnumGamePrefs.DedicatedServer, true);
            Player.Frame(1f);
            Player.Frame(1f);
            // Once the game counts as a dedicated server, the music object is gone within two
            // frames.
            Assert.Null(GameObject.Find("Music"));
        }
        finally
        {
            GamePrefs.Set(EnumGamePrefs.OptionsMusicVolumeLevel, old[0]);
            GameStats.Set(EnumGameStats.GameState, (int)old[1]);
            GamePrefs.Set(EnumGamePrefs.DedicatedServer, old[2]);
            Player.Reset();
        }
    }

    [Fact]
    public void CameraShakeKindsLastTheirFramesAndRestoreThePose()
    {
        Player.Reset();
        CameraShake shake = new GameObject("Camera").AddComponent<CameraShake>();
        shake.transform.localPosition = new Vector3(1f, 2f, 3f);
        Action<Action, int> run = (kind, frames) =>
        {
            kind();
            int n = 0;
            // Counts frames until the rotation returns exactly to identity, as Quaternion.Equals
            // compares components exactly. The n == 0 test forces at least one frame, and 20 caps
            // the wait.
            for (; n < 20 && (n == 0 || !shake.transform.localRotation.Equals(Quaternion.identity)); n++)
                Player.Frame(0.02f);
            // Allows one frame of slack per kind: 2, 6, 10 or 12 frames, with the position
            // restored to 1, 2, 3 each time.
            Assert.InRange(n, frames, frames + 1);
            Assert.Equal(new Vector3(1f, 2f, 3f), shake.transform.localPosition);
        };
        run(shake.ShakeTiny, 2);
        run(shake.Shake, 6);
        run(shake.ShakeBig, 10);
        run(shake.ShakeVeryBig, 12);
        Player.Reset();
    }

    [Fact]
    public void DebugHooksToggleGodModePauseAndStoppedEnemies()
    {
        Player.Reset();
        World w = new World(null, null, new WorldChunkCache(), null, false);
        w.localPlayer = new GameObject("Player").AddComponent<EntityPlayer>();
        CustomInputs inputs = new GameObject("Inputs").AddComponent<CustomInputs>();
        bool stop = GamePrefs.GetBool(EnumGamePrefs.DebugStopEnemiesMoving);
        bool cheat = GameStats.GetBool(EnumGameStats.IsCheatMode);
        DebugInterfaceTemp dbg = new DebugInterfaceTemp();
        try
        {
            GameStats.Set(EnumGameStats.IsCheatMode, true);
            inputs.isInputDown[15] = true;
            Input.SetKey(KeyCode.KeypadEnter, true);
            Input.SetKey(KeyCode.KeypadMultiply, true);
            // With cheat mode on and the keypad keys held, one call turns god mode on, sets time
            // scale to 0 and flips the stop-enemies pref.
            dbg.CheckAdditionalGameControls(w);
            Assert.True(dbg.IsGodMode(w.localPlayer));
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(!stop, GamePrefs.GetBool(EnumGamePrefs.DebugStopEnemiesMoving));
            GameStats.Set(EnumGameStats.IsCheatMode, false);
            // With cheat mode off, the next call leaves god mode on and sets time scale back to 1.
            dbg.CheckAdditionalGameControls(w);
            Assert.True(w.localPlayer.godMode);
            Assert.Equal(1f, Time.timeScale);
        }
        finally
        {
            Time.timeScale = 1f;
            GamePrefs.Set(EnumGamePrefs.DebugStopEnemiesMoving, stop);
            GameStats.Set(EnumGameStats.IsCheatMode, cheat);
            Player.Reset();
        }
    }

    [Fact]
    public void ClipsAreFoundByNameAndNumberedVariantsUnderIdsThatDoNotChange()
    {
        string dir = Path.Combine(Application.dataPath, "Resources/Sounds/Step");
        Directory.CreateDirectory(dir);
        // Creates empty clips numbered 1, 2 and 4 under the Step sounds folder. They are deleted
        // in finally, which leaves the folder in place.
        string[] files = { dir + "/tstep1.wav", dir + "/tstep2.wav", dir + "/tstep4.wav" };
        foreach (string f in files)
            File.WriteAllBytes(f, new byte[0]);
        try
        {
            AudioManager am = new AudioManager();
            int id = am.GetAudioClipEnum("tstep");
            // The id for "tstep" is a fixed number and maps back to the name "tstep".
            Assert.Equal(110669120, id);
            Assert.Equal("tstep", am.GetAudioClipName(id));
            HashSet<string> picked = new HashSet<string>();
            for (int i = 0; i < 50; i++)
                picked.Add(am.GetAudioClip(id).name);
            // Over 50 draws, only tstep1 and tstep2 are picked. tstep4, which comes after the
            // missing number 3, never is.
            Assert.Equal(new HashSet<string> { "tstep1", "tstep2" }, picked);
            // An unknown clip name gives id 0.
            Assert.Equal(0, am.GetAudioClipEnum("nosuchclip"));
            Assert.Equal("buttonclick", am.GetAudioClip(am.GetAudioClipEnum("buttonclick")).name);
        }
        finally
        {
            foreach (string f in files)
                File.Delete(f);
        }
    }
}
