/// <summary>
/// Contract for a random source that returns an int between two given bounds.
/// </summary>
public interface IRandom {
  int RandomRange (int lo, int hi);
}
