// Stand-in for Unity's engine API (UnityEngine.Rendering.ShadowCastingMode): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine.Rendering
{
    /// <summary>
    /// How a renderer casts shadows.
    /// </summary>
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}
