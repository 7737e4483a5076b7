/*
 * Builds the game scene's NGUI hierarchy under a given root in one pass. Build makes the shared
 * slot and item prefabs first, then a hidden panel for each EnumNGUIWindow value. It then fills
 * chosen panels through Panel, Grid, Button, Map and ScoreBoard, and wires the controllers to one
 * another by transform. The two prefab fields are static, and Build fills them before any Grid
 * call reads them. Panel finds panels by the "wdw" name the loop gave them, so it only works after
 * that loop.
 */
using System;
using UnityEngine;

/// <summary>
/// The in-game NGUI windows as the game scene holds them: one hidden panel per window with the
/// children its controller looks up (the bag, quick-access, loot, crafting and recipe editor
/// grids, the creative menu, the map, the scoreboard and the HUD labels), the drag root that a
/// dragged stack hangs from and the backdrop that drops it into the world. Slot, item, list and
/// row prefabs are kept under an inactive "Prefabs" object. The root is built inactive, so each
/// controller wakes with its fields set.
/// </summary>
public static class GameWindows
{
    /// <summary>
    /// These windows get a UILabel on the panel object itself besides its UIPanel. The loop in
    /// Build tests membership with Array.IndexOf, so listing a value twice changes nothing.
    /// </summary>
    static readonly EnumNGUIWindow[] LabelWindows = { EnumNGUIWindow.RespawnTime, EnumNGUIWindow.ActivateInGame, EnumNGUIWindow.ActiveItemUseTimes, EnumNGUIWindow.DayAndTime,
        EnumNGUIWindow.GameInfo, EnumNGUIWindow.GameTime, EnumNGUIWindow.InfoText, EnumNGUIWindow.ZombieCounterLabel };

    /// <summary>
    /// Build sets these and Grid reads them, so every Grid call has to come after their assignment.
    /// Being static, each Build overwrites those of an earlier build.
    /// </summary>
    static Transform slotPrefab, itemPrefab;

    public static void Build(GameObject _root)
    {
        _root.SetActive(false);
        _root.AddComponent<UIRoot>();
        _root.AddComponent<NGUIWindowManager>();
        GameObject prefabs = Scenes.Child(_root, "Prefabs");
        prefabs.SetActive(false);
        // A slot takes a BoxCollider so NGUI's raycasts can hit it, with Background and Highlight
        // sprites as children.
        slotPrefab = Scenes.Child(prefabs, "Slot", typeof(BoxCollider), typeof(NGuiDragAndDropContainer)).transform;
        Scenes.Child(slotPrefab.gameObject, "Background", typeof(UISprite));
        Scenes.Child(slotPrefab.gameObject, "Highlight", typeof(UISprite));
        itemPrefab = Scenes.Child(prefabs, "Item", typeof(BoxCollider), typeof(NGuiDragAndDropItem)).transform;
        foreach (string l in new[] { "Name", "Count", "Id" })
            MenuWindows.Label(itemPrefab.gameObject, l);
        foreach (string s in new[] { "Icon", "Health", "HealthBackground" })
            Scenes.Child(itemPrefab.gameObject, s, typeof(UISprite));
        // One list entry prefab, shared by the craftable list, the recipe editor list and the
        // creative group list below.
        GameObject listItem = MenuWindows.ListItem(prefabs);

        Scenes.Child(_root, "DropInWorld", typeof(BoxCollider), typeof(NGuiDropDraggedItemInWorld));
        // Every EnumNGUIWindow value gets a hidden "wdw"+name panel. Scenes.Child skips null
        // types, so the label and NGuiPanelFade go only where the conditions pick them; for
        // example, Overlay gets UIPanel plus NGuiPanelFade. These panels keep activeSelf false
        // when the root is activated later, so they stay hidden until shown.
        foreach (EnumNGUIWindow w in Enum.GetValues(typeof(EnumNGUIWindow)))
            Scenes.Child(_root, "wdw" + w, typeof(UIPanel), Array.IndexOf(LabelWindows, w) >= 0 ? typeof(UILabel) : null, w == EnumNGUIWindow.Overlay ? typeof(NGuiPanelFade) : null).SetActive(false);

        // 4 rows by 8 columns, 32 slots.
        NGuiInvGrid bag = Grid<NGuiInvGrid>(Panel(_root, EnumNGUIWindow.Bag), "InvGridBag", 4, 8);
        GameObject qaPanel = Panel(_root, EnumNGUIWindow.QuickAccess);
        NGuiInvGridQuickAccess qa = Grid<NGuiInvGridQuickAccess>(qaPanel, "InvGridQuickAccess", 1, Inventory.SlotCount);
        qa.TransformHighlightSlot = Scenes.Child(qaPanel, "Highlight", typeof(UISprite)).transform;
        // The bag and quick-access grids name each other as InvGridQuickDrop; the loot and
        // crafting grids below name the bag.
        bag.InvGridQuickDrop = qa.transform;
        qa.InvGridQuickDrop = bag.transform;

        GameObject loot = Panel(_root, EnumNGUIWindow.LootContainer);
        NGuiInvGridLootContainer lootGrid = Grid<NGuiInvGridLootContainer>(loot, "InvGridLootContainer", 4, 4);
        lootGrid.InvGridQuickDrop = bag.transform;
        MenuWindows.Label(Scenes.Child(loot, "Title"), "UILabel");
        // The take-all button and the window manager both reach the loot grid through its
        // transform.
        Scenes.Child(loot, "btnTakeAll", typeof(BoxCollider)).AddComponent<NGuiButtonTakeAllLoot>().InvGridLootContainer = lootGrid.transform;
        _root.GetComponent<NGUIWindowManager>().NGuiInvGridLootContainer = lootGrid.transform;

        GameObject crafting = Panel(_root, EnumNGUIWindow.Crafting);
        NGuiInvGridCrafting craftGrid = Grid<NGuiInvGridCrafting>(crafting, "InvGridCrafting", 3, 3);
        NGuiInvGrid crafted = Grid<NGuiInvGrid>(crafting, "InvGridCrafted", 1, 1);
        crafted.IsDropable = false;
        // Chained assignment: both the 1x1 result grid and the 3x3 crafting grid get the bag as
        // InvGridQuickDrop.
        crafted.InvGridQuickDrop = craftGrid.InvGridQuickDrop = bag.transform;
        // The craftable list and the crafting grid reference each other (CraftedGrid and
        // RecipeList here, InvGridCraftingGrid on the list). The list also holds the bag and
        // quick-access grids.
        NGuiListCraftableItems craftable = MenuWindows.List<NGuiListCraftableItems>(crafting, "ListCraftable", listItem);
        craftable.InvGridCraftingGrid = craftGrid.transform;
        craftable.InvGridBag = bag.transform;
        craftable.InvGridQuickAccess = qa.transform;
        craftGrid.CraftedGrid = crafted.transform;
        craftGrid.RecipeList = craftable.transform;

        GameObject editor = Panel(_root, EnumNGUIWindow.CraftingEditor);
        NGuiListEditableRecipes recipes = MenuWindows.List<NGuiListEditableRecipes>(editor, "ListRecipes", listItem);
        // The editor's grids are plain NGuiInvGrid, unlike the crafting window's
        // NGuiInvGridCrafting.
        recipes.InvGridCraftingGrid = Grid<NGuiInvGrid>(editor, "InvGridCrafting", 3, 3).transform;
        recipes.InvGridCraftedItemGrid = Grid<NGuiInvGrid>(editor, "InvGridCrafted", 1, 1).transform;
        recipes.BtnSave = Button(editor, "btnSave").transform;

        GameObject creative = Panel(_root, EnumNGUIWindow.CreativeMenu);
        NGuiInvGridCreativeMenu items = Grid<NGuiInvGridCreativeMenu>(creative, "InvGridItems", 3, 8);
        items.IsMuteable = false;
        // Five buttons, named btnPage0 to btnPage4.
        items.PageButtons = new Transform[5];
        for (int i = 0; i < items.PageButtons.Length; i++)
            items.PageButtons[i] = Button(creative, "btnPage" + i).transform;
        // Runs twice: i = -1 makes btnPageUp with PageAdd -1, and i = 1 makes btnPageDown with
        // PageAdd 1.
        for (int i = -1; i <= 1; i += 2)
            Scenes.Child(creative, i < 0 ? "btnPageUp" : "btnPageDown", typeof(BoxCollider)).AddComponent<NGuiInvGridPageButton>().PageAdd = i;
        Scenes.Child(creative, "cbxAddBlocks", typeof(UICheckbox));
        NGuiListItemGroup groups = MenuWindows.List<NGuiListItemGroup>(creative, "ListGroups", listItem);
        // The search box gets the creative item grid and the group list by transform.
        NGuiEdtItemFulltextSearch search = Scenes.Child(creative, "edtSearch", typeof(UIInput)).AddComponent<NGuiEdtItemFulltextSearch>();
        search.invGridCreativeMenu = items.transform;
        search.lstGroups = groups.transform;

        Map(Panel(_root, EnumNGUIWindow.Map), prefabs);
        ScoreBoard(Panel(_root, EnumNGUIWindow.ScoreBoard), prefabs);

        Scenes.Child(_root, "DragRoot").AddComponent<NGuiDragAndDropItemRoot>().UIRootTransform = _root.transform;
        _root.SetActive(true);
    }

    static GameObject Panel(GameObject _root, EnumNGUIWindow _w)
    {
        // Finds a panel made by Build's loop. A name with no panel makes Find return null, and
        // .gameObject then throws.
        return _root.transform.Find("wdw" + _w).gameObject;
    }

    static GameObject Button(GameObject _parent, string _name)
    {
        return Scenes.Child(_parent, _name, typeof(BoxCollider), typeof(NGuiButtonOnClickHandler));
    }

    /// <summary>An inventory grid of _rows x _cols slots.</summary>
    static T Grid<T>(GameObject _parent, string _name, int _rows, int _cols) where T : NGuiInvGrid
    {
        // Builds _name/GridPanel/UIGrid, then adds T on the outer object with its size and the
        // shared prefabs. For example, Grid(..., 3, 3) gives row 3 and col 3.
        GameObject go = Scenes.Child(_parent, _name);
        Scenes.Child(Scenes.Child(go, "GridPanel"), "UIGrid", typeof(UIGrid));
        T grid = go.AddComponent<T>();
        grid.row = _rows;
        grid.col = _cols;
        grid.prefabSlot = slotPrefab;
        grid.prefabItem = itemPrefab;
        return grid;
    }

    /// <summary>The map's texture, its sprites and zoom buttons, and the UI camera it measures the mouse with.</summary>
    static void Map(GameObject _wdw, GameObject _prefabs)
    {
        // The map image is a UITexture with a new Diffuse material, and MaskTexture starts as a
        // 1x1 texture.
        Scenes.Child(_wdw, "Map").AddComponent<UITexture>().material = new Material(Shader.Find("Diffuse"));
        NGuiMap map = _wdw.AddComponent<NGuiMap>();
        map.MaskTexture = new Texture2D(1, 1);
        map.transformSpritesParent = Scenes.Child(_wdw, "Sprites").transform;
        map.spriteSelected = Scenes.Child(_wdw, "Selected", typeof(UISprite)).transform;
        map.btnZoomIn = Button(_wdw, "btnZoomIn").transform;
        map.btnZoomOut = Button(_wdw, "btnZoomOut").transform;
        // The marker prefabs go under the inactive Prefabs object, not under the map panel.
        map.prefabMapSprite = Scenes.Child(_prefabs, "MapSprite", typeof(UISprite), typeof(TweenAlpha)).transform;
        map.prefabMapSpriteSleepingBagPlayer = Scenes.Child(_prefabs, "MapSpriteSleepingBagPlayer", typeof(UISprite)).transform;
        map.prefabMapSpriteSleepingBagOther = Scenes.Child(_prefabs, "MapSpriteSleepingBagOther", typeof(UISprite)).transform;
        map.prefabMapSpriteStartingPoint = Scenes.Child(_prefabs, "MapSpriteStartingPoint", typeof(UISprite)).transform;
        // The camera is made on the map panel's parent, the UI root, not on the panel. It is
        // placed at z -10, so it sits in front of UI at z 0 and looks along +z.
        map.NGUICamera = Scenes.Child(_wdw.transform.parent.gameObject, "UICamera", typeof(Camera)).transform;
        map.NGUICamera.localPosition = new Vector3(0f, 0f, -10f);
    }

    /// <summary>The countdown and mode labels, and the list that copies a row per player.</summary>
    static void ScoreBoard(GameObject _wdw, GameObject _prefabs)
    {
        MenuWindows.Label(_wdw, "lblTimeout");
        MenuWindows.Label(_wdw, "lblGameMode");
        // One row prefab with seven labels, kept under Prefabs; ScoreListMono gets it as
        // PlayerScoreRow.
        GameObject row = Scenes.Child(_prefabs, "ScoreRow");
        foreach (string l in new[] { "Name", "Number", "PlayersKilled", "ZombiesKilled", "Deaths", "Score", "Ping" })
            MenuWindows.Label(row, l);
        row.AddComponent<ScoreRowMono>();
        Scenes.Child(_wdw, "ScoreList", typeof(UIGrid)).AddComponent<ScoreListMono>().PlayerScoreRow = row;
        _wdw.AddComponent<AudioSource>();
        _wdw.AddComponent<NGuiWdwScoreBoard>();
    }
}
