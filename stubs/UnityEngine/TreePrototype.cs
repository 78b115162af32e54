// Stand-in for Unity's engine API (UnityEngine.TreePrototype): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// A kind of tree a terrain places.
    /// </summary>
    public sealed class TreePrototype
    {
        public GameObject prefab { get; set; }
    }
}
