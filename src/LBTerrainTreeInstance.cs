using UnityEngine;

/// <summary>
/// A tree placed on a terrain, kept to space the trees placed after it
/// </summary>
public class LBTerrainTreeInstance
{
    /// <summary>Position normalised 0-1 in the terrain</summary>
    public Vector3 position;
    /// <summary>Closest distance in metres to other trees</summary>
    public float minProximity;
    /// <summary>Closest distance normalised to the terrain width, squared</summary>
    public float minProximityNormalisedSquared;

    /// <summary>
    /// Create a tree instance
    /// </summary>
    public LBTerrainTreeInstance(Vector3 position, float minProximity, float minProximityNormalisedSquared)
    {
        this.position = position;
        this.minProximity = minProximity;
        // Stored as given, with no check that it matches minProximity. For example, 10 m on a 1000
        // m wide terrain gives (10 / 1000)² = 0.0001.
        this.minProximityNormalisedSquared = minProximityNormalisedSquared;
    }
}
