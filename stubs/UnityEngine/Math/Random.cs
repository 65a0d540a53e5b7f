// Stand-in for Unity's Random (UnityEngine): written from the game's callers; real math.
using System;

namespace UnityEngine
{
    // Backed by System.Random, reseeded whenever seed is set (starts from seed 0 so runs repeat).
    public static class Random
    {
        static int s_seed;
        static System.Random s_rng = new System.Random(0);

        public static int seed
        {
            get { return s_seed; }
            set { s_seed = value; s_rng = new System.Random(value); }
        }

        // Uniform in [0, 1], both ends included.
        public static float value { get { return s_rng.Next(0, 16777217) / 16777216f; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max is exclusive (unless min == max); with min > max the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max) return s_rng.Next(min, max);
            if (min == max) return min;
            return s_rng.Next(max + 1, min + 1);
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = 2f * (float)s_rng.NextDouble() - 1f;
                float phi = 2f * Mathf.PI * (float)s_rng.NextDouble();
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(s_rng.NextDouble(), 1.0 / 3.0); }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float phi = 2f * Mathf.PI * (float)s_rng.NextDouble();
                float r = (float)Math.Sqrt(s_rng.NextDouble());
                return new Vector2(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi));
            }
        }
    }
}
