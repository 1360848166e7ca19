// Stand-in for UnityEngine.Random: one shared, seedable generator (InitState) for the whole game.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's static random numbers from one shared System.Random; InitState(seed) makes runs repeatable.
    /// Range(int, int) excludes max; Range(float, float) and value include both ends.
    /// </summary>
    public static class Random
    {
        private static readonly object Gate = new object();
        private static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            lock (Gate) rng = new System.Random(seed);
        }

        public static float value
        {
            get
            {
                lock (Gate) return rng.Next(0, 16777217) / 16777216f;
            }
        }

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>An int in [min, max); min if they are equal; in (max, min] if max is below min.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (Gate)
            {
                if (minInclusive < maxExclusive) return (int)rng.NextInt64(minInclusive, maxExclusive);
                return (int)rng.NextInt64((long)maxExclusive + 1, (long)minInclusive + 1);
            }
        }

        /// <summary>A point evenly spread on the sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float phi = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * Mathf.Cos(phi), r * Mathf.Sin(phi), z);
            }
        }
    }
}
