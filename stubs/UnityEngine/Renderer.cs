// Stand-in for Unity's engine API (UnityEngine.Renderer): only the members Landscape Builder calls, doing the real work on real data.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Draws an object with a material.
    /// </summary>
    public class Renderer : Component
    {
        Material ownMaterial;

        public Material sharedMaterial { get; set; }

        /// <summary>
        /// This renderer's own material: reading it first copies the shared material, setting it makes the value its own.
        /// </summary>
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ReferenceEquals(sharedMaterial, ownMaterial)) { sharedMaterial = ownMaterial = new Material(sharedMaterial); }
                return sharedMaterial;
            }
            set { sharedMaterial = ownMaterial = value; }
        }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
    }
}
