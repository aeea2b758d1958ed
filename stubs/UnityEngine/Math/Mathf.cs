// Stands in for Unity's Mathf (float maths) and UnityEngine.Random (one shared generator).
using System;

namespace UnityEngine
{
    public static partial class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        // Halves round to even, as in the engine.
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        // 1 for zero and above, -1 below.
        public static float Sign(float f) => f >= 0f ? 1f : -1f;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta) return target;
            return current + Sign(target - current) * maxDelta;
        }

        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
    }

    public static partial class Random
    {
        /// <summary>
        /// System.Random is a different algorithm from the generator in Unity's Random, so no
        /// sequence drawn here, seeded or not, matches what the engine gives.
        /// </summary>
        static System.Random s_Generator = new System.Random();

        // Each reset of the world starts the same sequence, so runs repeat.
        internal static void ResetInternal() { s_Generator = new System.Random(0); }

        // Upper bound excluded; with min > max the result lies in (max, min]; equal bounds give min.
        public static int Range(int min, int max)
        {
            if (min < max) return min + s_Generator.Next(max - min);
            if (min > max) return min - s_Generator.Next(min - max);
            return min;
        }

        // Both bounds included.
        public static float Range(float min, float max)
        {
            float t = s_Generator.Next(0x1000001) / (float)0x1000000;
            return min + (max - min) * t;
        }
    }
}
