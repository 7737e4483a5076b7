/// <summary>
/// A player's entity: a client steers it, and it keeps its spawn points.
/// </summary>
public class EntityPlayer : Entity2
{

    protected virtual void Awake()
    {
        width = 0.6f;
        depth = 0.6f;
        height = 1.8f;
        speedWander = speedApproach = 1f;
    }

    public UnityEngine.Vector3 GetCameraLook(float _partialTicks)
    {
        return GetLookVector();
    }

    /// <summary>
    /// The spawn point picked on the map, -1 for none.
    /// </summary>
    public long selectedSpawnPointKey = -1L;

    /// <summary>
    /// A teleport puts the player there; its respawn then lands it on the ground below.
    /// </summary>
    public void SetTeleportPosition(UnityEngine.Vector3 _pos)
    {
        SetPosition(_pos);
    }

    /// <summary>
    /// The player's controller (PlayerMoveController) runs the respawn; a remote player has none.
    /// </summary>
    public void Respawn(RespawnType _type)
    {
        if (bRespawnSent)
            return;
        bRespawnSent = true;
        PlayerMoveController controller = GetComponent<PlayerMoveController>();
        if (controller != null)
            controller.Respawn(_type);
        bRespawnSent = false;
    }

    // The message reaches this Respawn too: it is passed on once.
    private bool bRespawnSent;

    /// <summary>
    /// Team 1 red, team 2 blue, no team white.
    /// </summary>
    public UnityEngine.Color GetTeamColor()
    {
        return TeamNumber == 1 ? UnityEngine.Color.red : (TeamNumber == 2 ? UnityEngine.Color.blue : UnityEngine.Color.white);
    }

    public override bool IsDrawMapIcon()
    {
        return true;
    }

    public override bool IsClientControlled()
    {
        return true;
    }
}
