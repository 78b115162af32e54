// Stand-in for Unity's engine API (UnityEngine.TextureFormat): only the members Landscape Builder calls, doing the real work.
namespace UnityEngine
{
    /// <summary>
    /// The pixel format of a texture.
    /// </summary>
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }
}
