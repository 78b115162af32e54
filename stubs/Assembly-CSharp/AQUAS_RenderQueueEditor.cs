// Stand-in for the AQUAS asset (AQUAS_RenderQueueEditor), written from LBIntegration's calls:
// a component added to and removed from the river's game object.
using UnityEngine;

/// <summary>
/// Sets the render queue of the AQUAS water material
/// </summary>
public class AQUAS_RenderQueueEditor : MonoBehaviour
{
}
