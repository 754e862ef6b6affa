// Part of the engine stand-in (replaces Unity): the seeded, repeatable random number generator (xorshift128).
using System;

namespace UnityEngine
{
    public static class Random
    {
        // The generator's whole state; set it back to repeat a sequence.
        [Serializable]
        public struct State
        {
            private int s0;
            private int s1;
            private int s2;
            private int s3;

            internal State(uint s0, uint s1, uint s2, uint s3)
            {
                this.s0 = (int)s0;
                this.s1 = (int)s1;
                this.s2 = (int)s2;
                this.s3 = (int)s3;
            }

            internal uint S0 { get { return (uint)s0; } }
            internal uint S1 { get { return (uint)s1; } }
            internal uint S2 { get { return (uint)s2; } }
            internal uint S3 { get { return (uint)s3; } }
        }

        private static uint x, y, z, w;

        // Seeded from the clock at start, as in the engine.
        static Random()
        {
            InitState((int)DateTime.Now.Ticks);
        }

        public static void InitState(int seed)
        {
            x = (uint)seed;
            y = x * 1812433253u + 1u;
            z = y * 1812433253u + 1u;
            w = z * 1812433253u + 1u;
        }

        public static State state
        {
            get { return new State(x, y, z, w); }
            set
            {
                x = value.S0;
                y = value.S1;
                z = value.S2;
                w = value.S3;
            }
        }

        private static uint NextUInt()
        {
            uint t = x ^ (x << 11);
            x = y;
            y = z;
            z = w;
            w = w ^ (w >> 19) ^ t ^ (t >> 8);
            return w;
        }

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
        }

        // A float in [min, max], both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // An int in [min, max): max is excluded. When max < min the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max)
                return min + (int)(NextUInt() % (uint)(max - min));
            if (min > max)
                return min - (int)(NextUInt() % (uint)(min - max));
            return min;
        }

        // A point inside or on a sphere of radius 1, uniformly spread.
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 direction = onUnitSphere;
                float radius = (float)Math.Pow(value, 1.0 / 3.0);
                return direction * radius;
            }
        }

        // A point on a sphere of radius 1, uniformly spread.
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, Mathf.PI * 2f);
                float r = (float)Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }
    }
}
