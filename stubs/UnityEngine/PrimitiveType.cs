// Stand-in for Unity's engine API (UnityEngine.PrimitiveType): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// The primitive shapes GameObject.CreatePrimitive builds.
    /// </summary>
    public enum PrimitiveType
    {
        Cube = 3
    }
}
