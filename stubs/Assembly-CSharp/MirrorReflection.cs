// Stand-in for the Calm Water asset (MirrorReflection), written from LBIntegration's calls:
// a component of the water whose LayerMask field reflectionMask is read and written.
using UnityEngine;

/// <summary>
/// Calm Water mirror reflection
/// </summary>
public class MirrorReflection : MonoBehaviour
{
    /// <summary>
    /// Layers that are reflected
    /// </summary>
    public LayerMask reflectionMask;
}
