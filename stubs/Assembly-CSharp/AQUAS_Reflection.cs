// Stand-in for the AQUAS asset (AQUAS_Reflection), written from LBIntegration's calls:
// a component added to and removed from the river's game object.
using UnityEngine;

/// <summary>
/// AQUAS water reflection
/// </summary>
public class AQUAS_Reflection : MonoBehaviour
{
}
