public enum ParticleType : byte
{
  /// <summary>
  /// Stored as a byte. Dynamic is a prefab effect; possibleCustom is a named effect.
  /// </summary>
  Dynamic,
  possibleCustom
}
