// Stand-in for Unity's engine API (UnityEngine.Collider): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// Base class of the collision shapes.
    /// </summary>
    public class Collider : Component
    {
    }
}
