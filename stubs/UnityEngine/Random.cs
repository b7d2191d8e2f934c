// Stand-in for the Unity engine's random numbers (UnityEngine.Random): one shared generator, reproducible after InitState.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // In [0, 1], both ends included, as Unity's.
        public static float value
        {
            get { return (float)(generator.Next() / (double)(int.MaxValue - 1)); }
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // max excluded; when max < min the result lies in (max, min]; min when they are equal.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return min + (int)(generator.NextInt64((long)max - min));
            }
            if (min > max)
            {
                return min - (int)(generator.NextInt64((long)min - max));
            }
            return min;
        }
    }
}
