// Stand-in for Unity Standard Assets (UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration), written from LBIntegration's calls:
// a camera image effect whose enabled property and fields are set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Vignette and chromatic aberration image effect
    /// </summary>
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity;
        public float blur;
        public float blurDistance;
        public float chromaticAberration;
    }
}
