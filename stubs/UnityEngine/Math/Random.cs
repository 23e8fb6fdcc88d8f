// Stand-in of the Unity engine: Random (real: a seedable xorshift128 generator; InitState restarts
// the sequence; Range(int, int) excludes max, Range(float, float) and value include both ends).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static readonly object gate = new object();
        static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(new System.Random().Next());
        }

        /// <summary>Restarts the generator: the same seed gives the same sequence.</summary>
        public static void InitState(int seed)
        {
            lock (gate)
            {
                s0 = (uint)seed;
                s1 = s0 * 1812433253u + 1u;
                s2 = s1 * 1812433253u + 1u;
                s3 = s2 * 1812433253u + 1u;
            }
        }

        static uint NextUInt()
        {
            lock (gate)
            {
                uint t = s0 ^ (s0 << 11);
                s0 = s1;
                s1 = s2;
                s2 = s3;
                s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
                return s3;
            }
        }

        /// <summary>A float in 0..1, both ends included.</summary>
        public static float value
        {
            get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
        }

        /// <summary>A float in min..max, both ends included.</summary>
        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        /// <summary>An int from min up to max - 1 (max excluded); min when they are equal;
        /// with max below min, from max + 1 up to min.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            uint r = NextUInt();
            if (max > min)
                return (int)((long)min + (long)(r % (uint)((long)max - min)));
            return (int)((long)min - (long)(r % (uint)((long)min - max)));
        }

        public static float RandomRange(float min, float max) { return Range(min, max); }
        public static int RandomRange(int min, int max) { return Range(min, max); }

        /// <summary>A rotation drawn uniformly over all rotations.</summary>
        public static Quaternion rotation
        {
            get
            {
                double u1 = value, u2 = value * 2.0 * Math.PI, u3 = value * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
