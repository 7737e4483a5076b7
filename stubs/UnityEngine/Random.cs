// Stand-in for the engine's Random: a seeded System.Random behind Unity's API (int Range excludes max, float Range includes it).
namespace UnityEngine
{
    /// <summary>
    /// Numbers come from System.Random under a lock, so a given seed yields a different sequence
    /// than Unity's own generator.
    /// </summary>
    public static class Random
    {
        private static readonly object sync = new object();
        private static int currentSeed = System.Environment.TickCount;
        private static System.Random rnd = new System.Random(currentSeed);

        public static int seed
        {
            get { return currentSeed; }
            set { lock (sync) { currentSeed = value; rnd = new System.Random(value); } }
        }

        // Uniform in [0, 1], both ends included.
        public static float value { get { lock (sync) { return rnd.Next(0, 16777217) / 16777216f; } } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static int Range(int min, int max)
        {
            lock (sync)
            {
                if (min < max) return min + rnd.Next(max - min);
                return min > max ? min - rnd.Next(min - max) : min;
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

    }
}
