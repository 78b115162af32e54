using UnityEngine;

/// <summary>
/// A mesh (prop) of the landscape
/// </summary>
public class LBMesh
{
    /// <summary>
    /// The mesh
    /// </summary>
    public Mesh mesh;

    /// <summary>
    /// Display name of the mesh
    /// </summary>
    public string title;
}
