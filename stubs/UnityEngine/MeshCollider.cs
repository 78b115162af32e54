// Stand-in for Unity's engine API (UnityEngine.MeshCollider): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// A collision shape made from a mesh.
    /// </summary>
    public sealed class MeshCollider : Collider
    {
    }
}
