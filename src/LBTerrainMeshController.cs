using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the meshes placed on a terrain that are to be combined
/// </summary>
public class LBTerrainMeshController : MonoBehaviour
{
    /// <summary>The arrays of combine instances given, one for each landscape mesh</summary>
    public List<CombineInstance[]> combineInstanceArrayList;

    /// <summary>
    /// Start with no combine instances
    /// </summary>
    public void Initialise()
    {
        // Run this before AddCombineInstanceArray, which otherwise finds a null list. Calling it
        // again drops the arrays kept so far.
        combineInstanceArrayList = new List<CombineInstance[]>();
    }

    /// <summary>
    /// Keep an array of combine instances
    /// </summary>
    public void AddCombineInstanceArray(CombineInstance[] combineInstanceArray)
    {
        // The array is stored by reference, so later changes by the caller show up here.
        combineInstanceArrayList.Add(combineInstanceArray);
    }
}
