// Stand-in for Unity's engine API (UnityEngine.Vector4): only the members Landscape Builder calls, doing the real work.
namespace UnityEngine
{
    /// <summary>
    /// A 4D vector.
    /// </summary>
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        /// <summary>Shorthand for Vector4(0, 0, 0, 0).</summary>
        public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }
    }
}
