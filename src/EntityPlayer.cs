/// <summary>
/// A player's entity.
/// </summary>
public class EntityPlayer : Entity2
{
    public string EntityName;
    public System.Collections.Generic.List<Vector3i> SpawnPoints = new System.Collections.Generic.List<Vector3i>();
}
