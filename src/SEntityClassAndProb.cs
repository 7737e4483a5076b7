/// <summary>
/// Pairs an entity class id with a float probability.
/// </summary>
public struct SEntityClassAndProb
{
  public int entityClassId;
  public float prob;
}
