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

    public UnityEngine.Vector3 GetCameraLook(float _partialTicks) => GetLookVector();

    public override bool IsClientControlled()
    {
        return true;
    }
}
