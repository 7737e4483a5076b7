/// <summary>
/// Byte-sized packet type codes, numbered from zero in declaration order, so Undefined is 0 and
/// ExtraPacket is 30. Inserting or reordering members shifts the code of every member after the
/// change.
/// </summary>
public enum NetPacketType : byte
{
  Undefined,
  Chunk,
  EntityPosAndRotation,
  PlayerStats,
  SimpleRPC,
  UpdateLootContainerSlot,
  RequestToEnterGame,
  ChunkRemove,
  EntityDestroy,
  EntitySpawn,
  PlayerId,
  PlaySoundAtEntity,
  DamageEntity,
  AddScore,
  SetBlock,
  EntityRelPosAndRotation,
  EntityVelocity,
  EntityRotation,
  EntityTeleport,
  PlayerDenied,
  PlayerDisconnect,
  EntityLookAt,
  LootContainerSetEmpty,
  WorldSpawnPoints,
  GameStats,
  RecipesList,
  WorldInfo,
  RequestToSpawnPlayer,
  ClientInfo,
  ChatMessage,
  ExtraPacket
}
