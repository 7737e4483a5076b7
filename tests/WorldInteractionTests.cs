/*
 * Drives a listen-server game through its UI and simulated input. Play clicks through the title
 * and new-game windows, waits for the spawn window and spawns the player with the activate key. It
 * then clears entity spawners, lays a 21 by 21 stone floor with five cells of air above it, and
 * runs the test body. Input goes only through Input.SetKey and Input.SetAxis, with Player.Frame
 * stepping time, so helpers finish their frames before state is read. Play sets the fields gm,
 * player, inputs and at, and the helpers and test bodies share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Dropped items, creatures, explosions and doors as a player meets them: from the title menu a new
// game on a listen server, then only the keys and mouse buttons PlayerMoveController reads.
[Collection("Start")]
public class WorldInteractionTests
{
    /// <summary>
    /// Assigned inside Play once the spawn window is open; the helpers that use these fields work
    /// only inside a Play body.
    /// </summary>
    GameManager gm;
    EntityPlayerLocal player;
    CustomInputs inputs;
    // The cell the player stands in, on a levelled stone floor.
    Vector3i at;

    /// <summary>
    /// Advances _n frames of 0.05 seconds each; 20 frames is one second of game time.
    /// </summary>
    static void Frames(int _n)
    {
        for (int i = 0; i < _n; i++)
            Player.Frame(0.05f);
    }

    /// <summary>
    /// Steps at most _max frames, stopping once _cond holds, then returns _cond evaluated again so
    /// the caller can assert on it; _cond may run up to _max + 1 times.
    /// </summary>
    static bool FramesUntil(int _max, Func<bool> _cond)
    {
        for (int i = 0; i < _max && !_cond(); i++)
            Player.Frame(0.05f);
        return _cond();
    }

    /// <summary>
    /// Fails the test with the control's name if the UI camera cannot click it, then runs one short
    /// frame so the click takes effect.
    /// </summary>
    static void Click(Transform _t)
    {
        Assert.True(UICamera.Click(_t.gameObject), _t.name + " can't be clicked");
        Player.Frame(0.02f);
    }

    // Title menu, New game on the Default world, Start; the spawn window's activate key spawns.
    void Play(Action _test)
    {
        // The control-panel port and, later, the server port both come from NetworkTests.FreePort
        // before Start is clicked.
        GamePrefs.Set(EnumGamePrefs.ControlPanelPort, NetworkTests.FreePort());
        StartTests.StartClient();
        Transform newGame = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.NewGame);
        Click(NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.TitleMenu).Find("btnNewGame"));
        Click(newGame.Find("GameOptionsPanel/NewSection/LevelSelect/Popup Button"));
        Click(newGame.Find("GameOptionsPanel/NewSection/LevelSelect/LevelListBox/LevelListPanel/LevelList/Default/Label"));
        UIInput name = newGame.Find("GameOptionsPanel/NewSection/GameNameOption/TextBox/Input").GetComponent<UIInput>();
        // The name box is cleared and given an 8 hex character suffix from a new Guid, so each run
        // creates a differently named game.
        name.text = string.Empty;
        name.Insert("Interact" + Guid.NewGuid().ToString("N").Substring(0, 8));
        GamePrefs.Set(EnumGamePrefs.ServerPort, NetworkTests.FreePort());
        Click(newGame.Find("btnStart"));
        // The save directory is read before the wait, so finally can delete it even if spawning
        // fails.
        string dir = WorldUtils.GetSaveGameDir();
        try
        {
            // Waits up to 2000 frames (100 seconds of game time) for a GameManager whose window
            // manager shows the spawn window; the lambda also assigns gm.
            Assert.True(FramesUntil(2000, () => (gm = (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager))) != null && gm.windowManager != null && gm.windowManager.IsWindowOpen(SpawnWindow.ID)));
            player = gm.myPlayer;
            inputs = CustomInputs.Instance;
            // inputKey[8] serves as the activate key throughout; one frame of it must leave
            // player.Spawned true.
            Press(inputs.inputKey[8], 1);
            Assert.True(player.Spawned);
            // With entitySpawners cleared before the body runs, the creatures in these tests are
            // the ones they place.
            gm.entitySpawners.Clear();
            // at is the block cell containing the player, so the floor goes one cell below it.
            at = World.WorldToBlockPos(player.GetPosition());
            // For x and z from -10 to 10 it sets stone at at.y - 1 and air from at.y up to at.y +
            // 4, giving the cells used through Cell a known floor.
            for (int x = -10; x <= 10; x++)
                for (int z = -10; z <= 10; z++)
                {
                    gm.World.SetBlock(new Vector3i(at.x + x, at.y - 1, at.z + z), Block.FindBlock("stone"));
                    for (int y = at.y; y < at.y + 5; y++)
                        gm.World.SetBlock(new Vector3i(at.x + x, y, at.z + z), BlockValue.Air);
                }
            // Five frames run after the edits, before the body starts.
            Frames(5);
            _test();
        }
        finally
        {
            // Runs even when the body throws: the player harness is reset and the save directory
            // removed.
            Player.Reset();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// Holds the key for _frames frames, releases it and runs one more frame so the release is
    /// read.
    /// </summary>
    static void Press(KeyCode _key, int _frames)
    {
        Input.SetKey(_key, true);
        Frames(_frames);
        Input.SetKey(_key, false);
        Player.Frame(0.05f);
    }

    // Turns the view by the mouse to the point.
    void LookAt(Vector3 _p)
    {
        // Yaw is atan2 of x over z, so 0 faces +z, and pitch is negative when the point is above
        // the head: a point one up and one ahead along z gives yaw 0 and pitch -45.
        Vector3 d = _p - player.getHeadPosition();
        float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
        float pitch = -Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
        float sens = GamePrefs.GetInt(EnumGamePrefs.OptionsMouseSensitivity);
        float inv = GamePrefs.GetBool(EnumGamePrefs.OptionsInvertMouse) ? -1f : 1f;
        // Each axis gets the angle difference divided by the mouse sensitivity, with Y also
        // divided by the inversion sign, so one frame turns the whole way; DeltaAngle takes the
        // shorter way round.
        Input.SetAxis("Mouse X", Mathf.DeltaAngle(player.rotationYaw, yaw) / sens);
        Input.SetAxis("Mouse Y", (player.rotationPitch - pitch) / (sens * inv));
        Player.Frame(0.05f);
        // The axes are zeroed and a second frame run so the turn is applied only once.
        Input.SetAxis("Mouse X", 0f);
        Input.SetAxis("Mouse Y", 0f);
        Player.Frame(0.05f);
    }

    Vector3i Cell(int _x, int _y, int _z)
    {
        return new Vector3i(at.x + _x, at.y + _y, at.z + _z);
    }

    int Count(string _item)
    {
        ItemValue iv = ItemClass.GetItem(_item);
        // Sums the counts of non-empty stacks of the item over the toolbelt slots and the bag.
        return Enumerable.Range(0, Inventory.SlotCount).Select(i => player.inventory.GetOnInventoryPosition(i)).Concat(player.bag.GetSlots())
            .Where(s => s.itemValue.type == iv.type && s.count > 0).Sum(s => s.count);
    }

    EntityItem Lying(string _item)
    {
        // Takes the first item entity of that type, waits up to 100 frames for it to land, and
        // requires it to rest at floor level at.y.
        EntityItem e = gm.World.Entities.Values.OfType<EntityItem>().FirstOrDefault(i => i.itemStack.itemValue.type == ItemClass.GetItem(_item).type);
        Assert.NotNull(e);
        Assert.True(FramesUntil(100, () => e.onGround));
        Assert.Equal(at.y, e.position.y);
        return e;
    }

    string ActivationText()
    {
        // Text of the in-game activation label for what the crosshair is on.
        return NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.ActivateInGame).GetComponent<UILabel>().text;
    }

    // ---- Jobs ----

    [Fact]
    public void ABrokenBlocksDropAndADroppedItemLieOnTheGroundAndTheActivateKeyTakesThemUnlessAllIsFull()
    {
        Play(() =>
        {
            // A stone axe goes into toolbelt slot 0 and key 1 selects it.
            player.inventory.SetSlot(0, new ItemStack(ItemClass.GetItem("stoneAxe"), 1));
            Press(KeyCode.Alpha1, 1);
            gm.World.SetBlock(Cell(0, 0, 1), Block.FindBlock("dirt"));
            LookAt(Cell(0, 0, 1).ToVector3() + new Vector3(0.5f, 0.5f, 0.5f));
            // Left mouse stays held until the dirt cell turns to air, within 400 frames.
            Input.SetKey(KeyCode.Mouse0, true);
            Assert.True(FramesUntil(400, () => gm.World.GetBlock(Cell(0, 0, 1)).type == 0));
            Input.SetKey(KeyCode.Mouse0, false);

            // The drop falls to the floor; in view it is the target and shows its text; E takes it.
            EntityItem dirt = Lying("dirt");
            // Aiming a quarter block above the item's position must make it the held item's hit
            // target, tagged Item.
            LookAt(dirt.position + new Vector3(0f, 0.25f, 0f));
            Assert.Equal("Item", player.inventory.holdingItemData.hitInfo.tag);
            // The expected text is the localized focused tooltip filled in with the activate key
            // and the localized item name.
            Assert.Equal(string.Format(Localization.Localize("itemTooltipFocusedOne"), inputs.inputKey[8], Localization.Localize(ItemClass.list[dirt.itemStack.itemValue.type].GetItemName(dirt.itemStack.itemValue))), ActivationText());
            Press(inputs.inputKey[8], 1);
            // Taking it removes the entity from the world and adds one dirt to the inventory.
            Assert.Null(gm.World.GetEntity(dirt.entityId));
            Assert.Equal(1, Count("dirt"));

            // Dropped with G from the held slot, it lies there and is taken the same way.
            player.inventory.SetHoldingItemIdx(Enumerable.Range(0, Inventory.SlotCount).First(i => player.inventory.GetOnInventoryPosition(i).itemValue.type == ItemClass.GetItem("dirt").type));
            Frames(1);
            Press(inputs.inputKey[9], 1);
            Assert.Equal(0, Count("dirt"));
            dirt = Lying("dirt");
            LookAt(dirt.position + new Vector3(0f, 0.25f, 0f));
            Press(inputs.inputKey[8], 1);
            Assert.Equal(1, Count("dirt"));

            // With toolbelt and bag full it stays where it lies.
            player.inventory.SetHoldingItemIdx(0);
            Press(inputs.inputKey[9], 1);
            EntityItem axe = Lying("stoneAxe");
            // Every toolbelt and bag slot is filled with an axe, so no slot is free.
            for (int i = 0; i < Inventory.SlotCount; i++)
                player.inventory.SetSlot(i, new ItemStack(ItemClass.GetItem("stoneAxe"), 1));
            player.bag.SetSlots(player.bag.GetSlots().Select(s => new ItemStack(ItemClass.GetItem("stoneAxe"), 1)).ToArray());
            LookAt(axe.position + new Vector3(0f, 0.25f, 0f));
            Press(inputs.inputKey[8], 1);
            // The same entity must still be in the world afterwards.
            Assert.Same(axe, gm.World.GetEntity(axe.entityId));
        });
    }

    [Fact]
    public void ACreatureInViewIsTheCrosshairsTarget()
    {
        Play(() =>
        {
            // The zombie stands at the centre of the cell three ahead along z.
            Entity2 zombie = (Entity2)EntityFactory.CreateEntity(new EntityCreationData { entityClass = EntityClass.FromString("zombie01"), pos = Cell(0, 0, 3).ToVector3() + new Vector3(0.5f, 0f, 0.5f) });
            gm.World.SpawnEntityInWorld(zombie, false);
            // Aiming at its belly must make its own transform the hit target, tagged Enemy.
            LookAt(zombie.getBellyPosition());
            WorldRayHitInfo hit = player.inventory.holdingItemData.hitInfo;
            Assert.Equal(Tags.Enemy, hit.tag);
            Assert.Same(zombie.transform, hit.transform);
            // Its class has no loot list, so no text shows for it.
            Assert.True(string.IsNullOrEmpty(ActivationText()));
        });
    }

    [Fact]
    public void SteppingOntoTntHurtsThePlayerAndTheCreaturesWithinTheBlastOnly()
    {
        Play(() =>
        {
            // The TNT is two cells ahead along z, and the zombies share its z at x offsets 3 and
            // 9.
            gm.World.SetBlock(Cell(0, 0, 2), Block.FindBlock("tnt"));
            Func<int, Entity2> zombie = x =>
            {
                Entity2 z = (Entity2)EntityFactory.CreateEntity(new EntityCreationData { entityClass = EntityClass.FromString("zombie01"), pos = Cell(x, 0, 2).ToVector3() + new Vector3(0.5f, 0f, 0.5f) });
                gm.World.SpawnEntityInWorld(z, false);
                // Held still (as an entity another machine moves), so that only the blast hurts it.
                z.isEntityRemote = true;
                return z;
            };
            Entity2 near = zombie(3), far = zombie(9);
            // Facing a cell further along z makes forward carry the player toward the TNT cell.
            LookAt(Cell(0, 1, 6).ToVector3() + new Vector3(0.5f, 0.5f, 0.5f));
            // Forward and jump: onto the block.
            Input.SetKey(inputs.inputKey[0], true);
            Input.SetKey(inputs.inputKey[5], true);
            // Forward and jump stay held for up to 100 frames, until the player's health drops.
            Assert.True(FramesUntil(100, () => player.Health < player.GetMaxHealth()));
            Input.SetKey(inputs.inputKey[0], false);
            Input.SetKey(inputs.inputKey[5], false);
            // The TNT cell is air afterwards.
            Assert.Equal(0, gm.World.GetBlock(Cell(0, 0, 2)).type);
            // Five more frames pass before the zombies' health is read: the near one must be hurt
            // and the far one at full health.
            Frames(5);
            Assert.True(near.Health < near.GetMaxHealth());
            Assert.Equal(far.GetMaxHealth(), far.Health);
        });
    }

    [Fact]
    public void ADroppedItemLeftAloneFallsAndGoesAfterItsLifetime()
    {
        Play(() =>
        {
            player.inventory.SetSlot(0, new ItemStack(ItemClass.GetItem("dirt"), 1));
            Press(KeyCode.Alpha1, 1);
            Press(inputs.inputKey[9], 1);
            EntityItem dirt = Lying("dirt");
            // Runs (lifetime - 2) / 0.05 frames, so a 60 second lifetime gives 1160 frames; the
            // item must still exist, and 60 more frames (3 seconds) must remove it.
            Frames((int)((ItemClass.list[dirt.itemStack.itemValue.type].GetLifetimeOnDrop() - 2f) / 0.05f));
            Assert.Same(dirt, gm.World.GetEntity(dirt.entityId));
            Frames(60);
            Assert.Null(gm.World.GetEntity(dirt.entityId));
        });
    }

    [Fact]
    public void TheActivateKeyOpensAndShutsADoorForEveryPlayerAndOnlyAnOpenDoorLetsThePlayerThrough()
    {
        Play(() =>
        {
            // A second player joins over the game's link.
            NetConnection c = new ClientConnection("127.0.0.1", GamePrefs.GetInt(EnumGamePrefs.ServerPort), 7, 1);
            Assert.True(c.StartThreads());
            c.EnqueuePackage(new RequestToEnterGamePacket(7, "Second"));
            // The writer is woken after queueing so the request is sent.
            c.WakeWriterIfQueued();
            List<NetPackage> got = new List<NetPackage>();
            // Polls for up to 200 frames until a PlayerIdPacket arrives, keeping every received
            // package in got for the later checks.
            Assert.True(FramesUntil(200, () => { got.AddRange(c.TakeReceivedPackages()); return got.OfType<PlayerIdPacket>().Any(); }));
            // Packets are compared by their serialised bytes as Base64 strings.
            Func<SetBlocksPacket, string> bytes = p => { MemoryStream ms = new MemoryStream(); p.Write(new BinaryWriter(ms)); return Convert.ToBase64String(ms.ToArray()); };
            // seen waits up to 200 frames for a SetBlocksPacket byte-identical to one carrying
            // only the door cell with the given value and flag true.
            Func<BlockValue, bool> seen = bv => FramesUntil(200, () => { got.AddRange(c.TakeReceivedPackages());
                return got.OfType<SetBlocksPacket>().Any(p => bytes(p) == bytes(new SetBlocksPacket(new List<BlockPosType> { new BlockPosType(Cell(0, 0, 2), bv, true) }))); });

            // Builds a stone wall 7 wide and 3 high at z + 2, then a door at its bottom centre
            // with the cell above cleared.
            for (int x = -3; x <= 3; x++)
                for (int y = 0; y < 3; y++)
                    gm.World.SetBlock(Cell(x, y, 2), Block.FindBlock("stone"));
            gm.World.SetBlock(Cell(0, 0, 2), Block.FindBlock("door"));
            gm.World.SetBlock(Cell(0, 1, 2), BlockValue.Air);
            LookAt(Cell(0, 0, 2).ToVector3() + new Vector3(0.5f, 0.5f, 0.5f));
            // Shut, it stops the player.
            Press(inputs.inputKey[0], 20);
            Assert.True(player.position.z < at.z + 2);
            // The door is aimed at again, since walking may have moved the player.
            LookAt(Cell(0, 0, 2).ToVector3() + new Vector3(0.5f, 0.5f, 0.5f));
            Press(inputs.inputKey[8], 1);
            Assert.True(DoorBlock.IsOpen(gm.World.GetBlock(Cell(0, 0, 2))));
            // The open door's value, read back from the world, must reach the second client.
            Assert.True(seen(gm.World.GetBlock(Cell(0, 0, 2))));
            LookAt(Cell(0, 1, 6).ToVector3() + new Vector3(0.5f, 0.5f, 0.5f));
            Input.SetKey(inputs.inputKey[0], true);
            // Walking toward a point past the wall must take the player beyond z + 3.5 within 60
            // frames.
            Assert.True(FramesUntil(60, () => player.position.z > at.z + 3.5f));
            Input.SetKey(inputs.inputKey[0], false);
            // From the far side the door is targeted and activated again to shut it.
            LookAt(Cell(0, 0, 2).ToVector3() + new Vector3(0.5f, 0.5f, 0.5f));
            Press(inputs.inputKey[8], 1);
            Assert.False(DoorBlock.IsOpen(gm.World.GetBlock(Cell(0, 0, 2))));
            // Once shut, the cell is still a door, and that value too must reach the second
            // client.
            Assert.Equal(Block.FindBlock("door").type, gm.World.GetBlock(Cell(0, 0, 2)).type);
            Assert.True(seen(gm.World.GetBlock(Cell(0, 0, 2))));
            // Stops the second connection before Play's cleanup runs.
            c.Stop();
        });
    }
}
