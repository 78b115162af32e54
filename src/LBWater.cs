using UnityEngine;

/// <summary>
/// A body of water in the landscape
/// </summary>
public class LBWater
{
    /// <summary>
    /// Size of the water in metres (x along world X, y along world Z)
    /// </summary>
    public Vector2 waterSize;
}
