// Stand-in for Unity's API: Random (only the members the game's scripts call).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s0, s1, s2, s3;

        static Random()
        {
            InitState((int)DateTime.UtcNow.Ticks);
        }

        public static void InitState(int seed)
        {
            // Fill the xorshift128 state from the seed with a simple linear congruential step.
            uint v = (uint)seed;
            s0 = v;
            s1 = v = v * 1812433253u + 1u;
            s2 = v = v * 1812433253u + 1u;
            s3 = v * 1812433253u + 1u;
            if ((s0 | s1 | s2 | s3) == 0) s3 = 1u;
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // 0..1 inclusive of both ends.
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            ulong span = (ulong)((long)maxExclusive - minInclusive);
            return (int)(minInclusive + (long)(Next() % span));
        }

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;
    }
}
