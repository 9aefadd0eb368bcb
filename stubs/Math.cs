// Stand-in for the Unity engine (not Unity's code): the vectors, colours and maths that the
// game's scripts use, written from their calls.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new(0, 0);
        public static Vector2 up => new(0, 1);
        public static Vector2 left => new(-1, 0);
        public static Vector2 right => new(1, 0);

        public static float SqrMagnitude(Vector2 a) => a.x * a.x + a.y * a.y;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var d = target - current;
            var length = MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            return length <= maxDistanceDelta ? target : current + d * (maxDistanceDelta / length);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
        {
            V = MathF.Max(rgb.r, MathF.Max(rgb.g, rgb.b));
            var delta = V - MathF.Min(rgb.r, MathF.Min(rgb.g, rgb.b));
            S = V == 0 ? 0 : delta / V;
            H = delta == 0 ? 0
                : V == rgb.r ? (rgb.g - rgb.b) / delta
                : V == rgb.g ? 2 + (rgb.b - rgb.r) / delta
                : 4 + (rgb.r - rgb.g) / delta;
            H = (H / 6 + 1) % 1;
        }

        // Clamps nothing: a value over 1 gives channels over 1.
        public static Color HSVToRGB(float H, float S, float V)
        {
            var sector = MathF.Floor(H * 6);
            var f = H * 6 - sector;
            float p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
            return (((int)sector % 6 + 6) % 6) switch
            {
                0 => new(V, t, p),
                1 => new(q, V, p),
                2 => new(p, V, t),
                3 => new(p, q, V),
                4 => new(t, p, V),
                _ => new(V, p, q),
            };
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float Abs(float f) => MathF.Abs(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new();
        /// <summary>
        /// Unity's float Range can return the maximum; NextDouble stays below 1, so this one never
        /// quite reaches it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }
}
