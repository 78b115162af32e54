// Stand-in for Unity's engine API (UnityEngine.Renderer): only the members Landscape Builder calls, doing the real work on real data.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Draws an object with a material.
    /// </summary>
    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }

        /// <summary>
        /// The renderer's material (only set here, so the same as sharedMaterial).
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
    }
}
