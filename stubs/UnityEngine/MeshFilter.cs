// Stand-in for Unity's engine API (UnityEngine.MeshFilter): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// Holds the mesh a MeshRenderer draws.
    /// </summary>
    public sealed class MeshFilter : Component
    {
    }
}
