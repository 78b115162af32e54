// Stand-in for the uNature asset (uNature.Core.Seekers.UNSeeker), written from LBIntegration's calls:
// a component added to and removed from the main camera.
using UnityEngine;

namespace uNature.Core.Seekers
{
    /// <summary>
    /// Marks the object (camera) around which uNature works
    /// </summary>
    public class UNSeeker : MonoBehaviour
    {
    }
}
