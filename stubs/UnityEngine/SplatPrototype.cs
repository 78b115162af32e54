// Stand-in for Unity's engine API (UnityEngine.SplatPrototype): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// A texture layer of a terrain's splat maps.
    /// </summary>
    public sealed class SplatPrototype
    {
        public Texture2D texture { get; set; }

        public Texture2D normalMap { get; set; }

        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);

        public float metallic { get; set; }

        public float smoothness { get; set; }
    }
}
