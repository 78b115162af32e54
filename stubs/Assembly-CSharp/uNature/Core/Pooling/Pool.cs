// Stand-in for the uNature asset (uNature.Core.Pooling.Pool), written from LBIntegration's calls:
// a component found in the landscape's children whose game objects are destroyed.
using UnityEngine;

namespace uNature.Core.Pooling
{
    /// <summary>
    /// A pool of items made by uNature
    /// </summary>
    public class Pool : MonoBehaviour
    {
    }
}
