/// <summary>
/// One shared random source for code that needs no seed; safe to call from several threads.
/// </summary>
public class XRandom
{
    private static System.Random random = new System.Random();

    /// <summary>
    /// A whole number from _min up to but not including _max.
    /// </summary>
    public static int Range(int _min, int _max)
    {
        lock (random)
        {
            return random.Next(_min, _max);
        }
    }
}
