// Stand-in for Unity's engine API (UnityEngine.CombineInstance): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// A mesh and where to place it, for combining meshes.
    /// </summary>
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public Matrix4x4 transform { get; set; }
    }
}
