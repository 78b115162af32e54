// Stand-in for Unity's engine API (UnityEngine.Texture2DArray): only the members Landscape Builder calls, doing the real work.
namespace UnityEngine
{
    /// <summary>
    /// An array of 2D textures of the same size and format.
    /// </summary>
    public class Texture2DArray : Texture
    {
    }
}
