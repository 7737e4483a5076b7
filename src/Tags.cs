public class Tags
{
    public const string EntitySpawner = "EntitySpawner";
    public const string PrefabBoundingBox = "PrefabBoundingBox";
    public const string StartPoint = "StartPoint";

    /// <summary>
    /// Body part tags also start with the entity prefix, so an entity prefix test matches body
    /// parts too.
    /// </summary>
    public const string PrefixEntity = "E_";
    public const string PrefixBodyPart = "E_BP_";

    public const string Player = "E_Player";
    public const string Car = "E_Car";
    public const string Enemy = "E_Enemy";
    public const string Animal = "E_Animal";

    public const string Head = "E_BP_Head";
    public const string Body = "E_BP_Body";
    public const string Limb = "E_BP_Limb";
}
