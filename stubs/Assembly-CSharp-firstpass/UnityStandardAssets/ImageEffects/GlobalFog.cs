// Stand-in for Unity Standard Assets (UnityStandardAssets.ImageEffects.GlobalFog), written from LBIntegration's calls:
// a camera image effect whose enabled property is set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Global fog image effect
    /// </summary>
    public class GlobalFog : MonoBehaviour
    {
    }
}
