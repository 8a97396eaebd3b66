// Stand-in for Unity's Random (UnityEngine): real maths, no engine.
using System;

namespace UnityEngine
{
    // Static random numbers backed by System.Random (not Unity's xorshift: same ranges, other sequences).
    public static class Random
    {
        static System.Random s_Rng = new System.Random();
        static int s_Seed;

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_Rng = new System.Random(seed);
        }

        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        // 0..1, both ends included.
        public static float value { get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); } }

        // min..max, both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return t * minInclusive + (1F - t) * maxInclusive;
        }

        // min..max-1; when max < min the result lies in (max, min]; min when they are equal.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(s_Rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - (long)(s_Rng.NextDouble() * ((long)minInclusive - maxExclusive)));
            return minInclusive;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1F, 1F), Range(-1F, 1F), Range(-1F, 1F));
                    if (v.sqrMagnitude <= 1F) return v;
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 v = new Vector2(Range(-1F, 1F), Range(-1F, 1F));
                    if (v.sqrMagnitude <= 1F) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                // Uniform on the sphere: uniform z and uniform angle around it.
                float z = Range(-1F, 1F);
                float a = Range(0F, 2F * Mathf.PI);
                float r = Mathf.Sqrt(Mathf.Max(0F, 1F - z * z));
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }

        // Uniformly distributed rotation (Shoemake's method).
        public static Quaternion rotation
        {
            get
            {
                double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * 2.0 * Math.PI, u3 = s_Rng.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

        public static Quaternion rotationUniform { get { return rotation; } }
    }
}
