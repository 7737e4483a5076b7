/// <summary>
/// Byte-stored respawn reasons, numbered from zero in declaration order.
/// </summary>
public enum RespawnType : byte
{
  NewGame,
  LoadedGame,
  KilledByShot,
  KilledByMonster,
  RepositionPlayer,
  FallenDown,
  ChangedTeam,
  Teleport,
  EnterMultiplayer
}
