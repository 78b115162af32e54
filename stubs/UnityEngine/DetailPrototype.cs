// Stand-in for Unity's engine API (UnityEngine.DetailPrototype): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// A kind of grass or detail mesh a terrain places.
    /// </summary>
    public sealed class DetailPrototype
    {
        public Texture2D prototypeTexture { get; set; }

        public float minWidth { get; set; } = 1f;

        public float maxWidth { get; set; } = 2f;

        public float minHeight { get; set; } = 1f;

        public float maxHeight { get; set; } = 2f;
    }
}
