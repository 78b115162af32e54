// Stand-in for Unity Standard Assets (UnityStandardAssets.ImageEffects.Bloom), written from LBIntegration's calls:
// a camera image effect whose enabled property and fields are set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Bloom image effect
    /// </summary>
    public class Bloom : MonoBehaviour
    {
        public float bloomIntensity;
        public float bloomThreshold;
        public int bloomBlurIterations;
    }
}
