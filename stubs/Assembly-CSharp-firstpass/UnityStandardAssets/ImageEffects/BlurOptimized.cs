// Stand-in for Unity Standard Assets (UnityStandardAssets.ImageEffects.BlurOptimized), written from LBIntegration's calls:
// a camera image effect whose enabled property and fields are set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Fast blur image effect
    /// </summary>
    public class BlurOptimized : MonoBehaviour
    {
        public int downsample;
        public float blurSize;
        public int blurIterations;
    }
}
