// Stand-in for Unity's engine API (UnityEngine.DetailPrototype): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// A kind of grass or detail mesh a terrain places.
    /// </summary>
    public sealed class DetailPrototype
    {
        public Texture2D prototypeTexture { get; set; }
    }
}
