// Stand-in for the AQUAS asset (AQUAS_Camera), written from LBIntegration's calls:
// a component added to and removed from the main camera.
using UnityEngine;

/// <summary>
/// AQUAS camera effects (underwater rendering)
/// </summary>
public class AQUAS_Camera : MonoBehaviour
{
}
