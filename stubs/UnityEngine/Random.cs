// Stand-in for Unity's Random (UnityEngine is not part of this program): only the members the game calls.
using System;

namespace UnityEngine
{
    /// <summary>Seedable pseudo-random numbers (xorshift128), shared by the whole program.</summary>
    public static class Random
    {
        private static uint s0, s1, s2, s3;
        private static int currentSeed;

        static Random()
        {
            seed = Environment.TickCount;
        }

        /// <summary>Setting it restarts the sequence; the same seed gives the same numbers.</summary>
        public static int seed
        {
            get { return currentSeed; }
            set
            {
                currentSeed = value;
                s0 = (uint)value;
                s1 = 1812433253u * (s0 ^ (s0 >> 30)) + 1u;
                s2 = 1812433253u * (s1 ^ (s1 >> 30)) + 1u;
                s3 = 1812433253u * (s2 ^ (s2 >> 30)) + 1u;
                if ((s0 | s1 | s2 | s3) == 0) s3 = 1u;
            }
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

        /// <summary>Random float in [0, 1], both ends included.</summary>
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        /// <summary>Random float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>Random int in [min, max), max excluded; min if max == min; in (max, min] if max is less than min.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            long offset = (long)(Next() % (ulong)Math.Abs(span));
            return (int)(span > 0 ? min + offset : min - offset);
        }

        /// <summary>Random point on the sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }

        /// <summary>Random point inside or on the sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Cbrt(value); } }

        /// <summary>Random point inside or on the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
            }
        }
    }
}
