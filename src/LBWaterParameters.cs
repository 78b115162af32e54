using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The settings used to add a body of water to the scene with a third party water asset
/// </summary>
public class LBWaterParameters
{
    /// <summary>
    /// The water object in the scene
    /// </summary>
    public Transform waterTransform;

    /// <summary>
    /// Size of the water in metres (x along world X, y along world Z)
    /// </summary>
    public Vector2 waterSize;

    /// <summary>
    /// Position of the water in the world
    /// </summary>
    public Vector3 waterPosition;

    /// <summary>
    /// Is the water a river (rather than a lake or sea)
    /// </summary>
    public bool isRiver;

    /// <summary>
    /// Material of a river
    /// </summary>
    public Material riverMaterial;

    /// <summary>
    /// The camera that looks at the water
    /// </summary>
    public Camera waterMainCamera;

    /// <summary>
    /// World position of the water's reflection probe
    /// </summary>
    public Vector3 reflectionProbePosition;

    /// <summary>
    /// Caustics projector prefabs (primary, secondary)
    /// </summary>
    public List<Transform> waterCausticsPrefabList;
}
