/// <summary>
/// Byte-backed kinds of minimap item, numbered from zero, with None set to 255.
/// </summary>
public enum MinimapItemTyp : byte
{
  Player,
  Friend,
  Enemy,
  TeamArea,
  TeamDoor,
  SpawnPoint,
  Flag,
  None = 255
}
