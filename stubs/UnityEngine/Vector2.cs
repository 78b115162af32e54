// Stand-in for Unity's engine API (UnityEngine.Vector2): only the members Landscape Builder calls, doing the real work.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 2D vector or point.
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        /// <summary>Shorthand for Vector2(0, 0).</summary>
        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        /// <summary>The length of this vector.</summary>
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

        /// <summary>The squared length of this vector.</summary>
        public float sqrMagnitude { get { return x * x + y * y; } }

        /// <summary>This vector with a magnitude of 1, or zero when it is too small to normalise.</summary>
        public Vector2 normalized { get { float m = magnitude; return m > 1E-05f ? this / m : zero; } }

        /// <summary>The distance between a and b.</summary>
        public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public override bool Equals(object other) { return other is Vector2 v && x.Equals(v.x) && y.Equals(v.y); }
        public override int GetHashCode() { return HashCode.Combine(x, y); }
    }
}
