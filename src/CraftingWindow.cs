/*
 * Drives a loot-container view through the GUIWindow open/close lifecycle. SetLootContainer must
 * be called before opening, because OnOpen and OnClose read the container's loot list entry,
 * position and entity id. OnOpen plays the entry's open sound, opens the NGUI loot container
 * window, and passes the container to its grid. It also opens the Bag window if that isn't already
 * open. OnClose does the reverse: it plays the close sound, closes the window, and clears the
 * grid's container. It then reports the closing to the server using the container's world position
 * and entity id, and closes the Bag. CloseIfUnderAttack closes the window once the controlled
 * player has a positive hasBeenAttackedTime.
 */
using UnityEngine;

public class CraftingWindow : GUIWindow
{
    public static string WindowName = typeof(CraftingWindow).Name;

    public static string ID
    {
        get
        {
            return WindowName;
        }
    }

    private LootContainer2 te;

    private string lootContainerName;

    private GameManager gameManager;

    public CraftingWindow(GameManager _gm) : base(WindowName, 0, 0, false)
    {
        this.gameManager = _gm;
    }

    /// <summary>
    /// Input state changes are ignored by this window.
    /// </summary>
    public override void SetInputActive(bool _inputActive)
    {
    }

    public override void CloseIfUnderAttack()
    {
        if (this.gameManager.playerSpawnManager.ControlledPlayer != null && this.gameManager.playerSpawnManager.ControlledPlayer.hasBeenAttackedTime > 0)
        {
            this.gameManager.windowManager.Close(this);
        }
    }

    public LootContainer2 GetTileEntity()
    {
        return this.te;
    }

    public void SetLootContainer(string _lootContainerName, LootContainer2 _te)
    {
        this.te = _te;
        this.lootContainerName = _lootContainerName;
    }

    public override void OnOpen()
    {
        if (LootContainer.lootList[(int)this.te.lootListIndex].soundOpen != null)
        {
            this.gameManager.PlaySoundAtEntity(this.gameManager.playerSpawnManager.ControlledEntity, LootContainer.lootList[(int)this.te.lootListIndex].soundOpen, false);
        }
        NGUIWindowManager.Instance.Open(EnumNGUIWindow.LootContainer);
        if (NGUIWindowManager.Instance.NGuiInvGridLootContainer != null && NGUIWindowManager.Instance.NGuiInvGridLootContainer.GetComponent<NGuiInvGridLootContainer>() != null)
        {
            // Only set when the grid object exists and carries an NGuiInvGridLootContainer
            // component.
            NGUIWindowManager.Instance.NGuiInvGridLootContainer.GetComponent<NGuiInvGridLootContainer>().SetTileEntityLootContainer(this.lootContainerName, this.te);
        }
        if (!WindowManager.IsWindowOpen(EnumNGUIWindow.Bag.ToString()))
        {
            WindowManager.Open(EnumNGUIWindow.Bag.ToString(), false);
        }
    }

    public override void OnClose()
    {
        if (LootContainer.lootList[(int)this.te.lootListIndex].soundClose != null)
        {
            this.gameManager.PlaySoundAtEntity(this.gameManager.playerSpawnManager.ControlledEntity, LootContainer.lootList[(int)this.te.lootListIndex].soundClose, false);
        }
        NGUIWindowManager.Instance.Close(EnumNGUIWindow.LootContainer);
        if (NGUIWindowManager.Instance.NGuiInvGridLootContainer != null && NGUIWindowManager.Instance.NGuiInvGridLootContainer.GetComponent<NGuiInvGridLootContainer>() != null)
        {
            // Passing nulls detaches the container from the grid so it no longer shows this
            // container's contents.
            NGUIWindowManager.Instance.NGuiInvGridLootContainer.GetComponent<NGuiInvGridLootContainer>().SetTileEntityLootContainer(null, null);
        }
        Vector3i vector3i = this.te.ToWorldPos();
        this.gameManager.LootContainerClosedServer(vector3i.x, vector3i.y, vector3i.z, this.te.entityId);
        WindowManager.Close(EnumNGUIWindow.Bag.ToString());
    }
}
