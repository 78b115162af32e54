// Stand-in for Unity's engine API (UnityEngine.BoxCollider): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// A box collision shape.
    /// </summary>
    public sealed class BoxCollider : Collider
    {
    }
}
