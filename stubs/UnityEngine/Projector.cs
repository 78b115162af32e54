// Stand-in for Unity's engine API (UnityEngine.Projector): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// Projects a material onto the objects in its frustum.
    /// </summary>
    public sealed class Projector : Behaviour
    {
        public Material material { get; set; }

        public float orthographicSize { get; set; }
    }
}
