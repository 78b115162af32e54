// Stand-in for Unity Standard Assets (UnityStandardAssets.ImageEffects.NoiseAndGrain), written from LBIntegration's calls:
// a camera image effect whose enabled property and fields are set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Noise and grain image effect
    /// </summary>
    public class NoiseAndGrain : MonoBehaviour
    {
        public bool dx11Grain;
        public bool monochrome;
        public float intensityMultiplier;
        public float generalIntensity;
        public float blackIntensity;
        public float whiteIntensity;
        public float midGrey;
        public float softness;
        public Vector3 tiling;
    }
}
