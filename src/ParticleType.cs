public enum ParticleType : byte
{
  /// <summary>
  /// Stored as a byte, and Dynamic is the only kind.
  /// </summary>
  Dynamic
}
