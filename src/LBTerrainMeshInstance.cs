using UnityEngine;

/// <summary>
/// A mesh placed on a terrain, kept to space the meshes placed after it
/// </summary>
public class LBTerrainMeshInstance
{
    /// <summary>Position normalised 0-1 in the terrain</summary>
    public Vector3 position;
    /// <summary>Closest distance in metres to other meshes</summary>
    public float minProximity;
    /// <summary>Closest distance normalised to the terrain width, squared</summary>
    public float minProximityNormalisedSquared;

    /// <summary>
    /// Create a mesh instance
    /// </summary>
    public LBTerrainMeshInstance(Vector3 position, float minProximity, float minProximityNormalisedSquared)
    {
        this.position = position;
        this.minProximity = minProximity;
        // Both proximity values are stored as given, so the caller keeps them consistent. For
        // example, 10 m on a 1000 m wide terrain is 0.01, squared 0.0001.
        this.minProximityNormalisedSquared = minProximityNormalisedSquared;
    }
}
