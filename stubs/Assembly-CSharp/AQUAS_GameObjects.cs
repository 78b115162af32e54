// Stand-in for the AQUAS asset (the type of AQUAS_LensEffects.gameObjects), written from LBIntegration's calls:
// the fields useSquaredPlanes, mainCamera and waterPlanes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects AQUAS lens effects work with
/// </summary>
[System.Serializable]
public class AQUAS_GameObjects
{
    /// <summary>
    /// The water planes are squares
    /// </summary>
    public bool useSquaredPlanes;

    /// <summary>
    /// The camera the effects are for
    /// </summary>
    public GameObject mainCamera;

    /// <summary>
    /// The water planes under which the effects show
    /// </summary>
    public List<GameObject> waterPlanes = new List<GameObject>();
}
