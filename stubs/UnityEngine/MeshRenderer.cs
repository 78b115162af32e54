// Stand-in for Unity's engine API (UnityEngine.MeshRenderer): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// Draws the mesh of the MeshFilter beside it.
    /// </summary>
    public sealed class MeshRenderer : Renderer
    {
    }
}
