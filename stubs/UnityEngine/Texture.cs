// Stand-in for Unity's engine API (UnityEngine.Texture): only the members Landscape Builder calls, doing the real work.
namespace UnityEngine
{
    /// <summary>
    /// The base class of textures.
    /// </summary>
    public class Texture : Object
    {
        /// <summary>Width of the texture in pixels.</summary>
        public int width { get; protected set; }

        /// <summary>Height of the texture in pixels.</summary>
        public int height { get; protected set; }
    }
}
