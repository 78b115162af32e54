// Stand-in for Unity Standard Assets (UnityStandardAssets.ImageEffects.SunShafts), written from LBIntegration's calls:
// a camera image effect whose enabled property and fields are set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Sun shafts image effect
    /// </summary>
    public class SunShafts : MonoBehaviour
    {
        public float sunShaftIntensity;
        public float sunShaftBlurRadius;
        public int radialBlurIterations;
        public float maxRadius;
    }
}
