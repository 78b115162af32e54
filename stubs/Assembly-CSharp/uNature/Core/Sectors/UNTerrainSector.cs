// Stand-in for the uNature asset (uNature.Core.Sectors.UNTerrainSector), written from LBIntegration's calls:
// a component found in the landscape's children whose game objects are destroyed.
using UnityEngine;

namespace uNature.Core.Sectors
{
    /// <summary>
    /// A sector of a uNature terrain
    /// </summary>
    public class UNTerrainSector : MonoBehaviour
    {
    }
}
