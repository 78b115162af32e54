// Stand-in for the AQUAS asset (AQUAS_LensEffects), written from LBIntegration's calls:
// a component of the underwater effects prefab whose field gameObjects holds the objects it works with.
using UnityEngine;

/// <summary>
/// AQUAS underwater lens effects
/// </summary>
public class AQUAS_LensEffects : MonoBehaviour
{
    /// <summary>
    /// The objects the lens effects work with
    /// </summary>
    public AQUAS_GameObjects gameObjects = new AQUAS_GameObjects();
}
