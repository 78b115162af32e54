// Stand-in for Unity's engine API (UnityEngine.Random): only the members Landscape Builder calls, doing the real work.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Pseudo-random numbers from one shared generator; InitState makes a run repeatable.
    /// </summary>
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>Seeds the generator.</summary>
        public static void InitState(int seed) { generator = new System.Random(seed); }

        /// <summary>A random number in 0..1 (both included).</summary>
        public static float value { get { return generator.Next(16777217) / 16777216f; } }

        /// <summary>A random float between min and max (both included).</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>A random int from min (included) to max (excluded); min when they are equal.</summary>
        public static int Range(int min, int max) { return generator.Next(min, max); }

        /// <summary>A random point inside a circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }
}
