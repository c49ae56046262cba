// Stand-in for Unity's engine (UnityEngine): Random, a real pseudo-random source.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Rng = new System.Random();

        // Max is exclusive for ints (returns min when max <= min), inclusive for floats.
        public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static float value { get { return (float)(s_Rng.Next(0, 0x1000001) / (double)0x1000000); } }
    }
}
