// Stand-in for the Unity engine's Random (not the real engine): one seeded System.Random; int Range excludes max, float Range includes it.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // Uniform in [0, 1], both ends included.
        public static float value => rng.Next(0x1000001) / (float)0x1000000;

        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + (long)(rng.NextDouble() * ((long)max - min)));
            if (min > max) return (int)(max + 1 + (long)(rng.NextDouble() * ((long)min - max)));
            return min;
        }

        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
