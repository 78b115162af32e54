using UnityEngine;

/// \cond
// LBLandscapeTerrain.cs v2.62 manual
//------------------------------------------------------
//      Landscape Builder: Utility Class for HeightMaps
//------------------------------------------------------

/// \endcond

/// <summary>
/// This class contains helper methods for the generation of Terrains used by LBLandscape component
/// </summary>
public partial class LBLandscapeTerrain
{
    //*** Properties:
    //------------------------------------------------------

    //*** variables used by loops (static to save increased memory usage during repeated loops)
    static int heightmapResolution;
    /// <summary>
    /// These statics are shared by every call in this class, so concurrent calls would overwrite
    /// each other's working values.
    /// </summary>
    static int originalHeightMapResolution;
    static float xPos;
    static float yPos;
    static Vector2 coords;
    static float heightSum;
    static float heightSum1;
    static float heightSum2;
    static LBLayer layer;
    static int layerTypeInt;
    static float downscaling;
    static int neighbouringCells;
    static float altitude0;
    static float altitude1;
    static float altitude2;
    static float altitude3;
    static float altitude4;
    static float averageAltitude;
    static float deltaA;
    static float deltaTotal;
    static float transportedWater;
    static float sedimentEroded;
    static float maxSediment;
    static float sedimentDeposited;
    static float[] minHeightsArray;
    static float[] maxHeightsArray;
    static float[] minInclinationArray;
    static float[] maxInclinationArray;
    static float[] blendWeights;
    static float normFactor;
    static float detailFactor;
    static float height;
    static float angle;
    static bool createTree;
    static System.Collections.Generic.List<LBTerrainTreeInstance> lbTerrainTreeInstanceList;
    static bool createMesh;
    static Vector3 meshPosition;
    static Quaternion meshRotation;
    static Vector3 meshScale;
    static System.Collections.Generic.List<LBTerrainMeshInstance> lbTerrainMeshInstanceList;
    static System.Collections.Generic.List<CombineInstance> combineMeshes;
    static float meshGrassProximity;
    static int detailXPos;
    static int detailYPos;
    static int detailPatchSize;
    static float circDist;
    static Vector2 circCentre;
    static float circRadius;

    //*** Methods:
    //------------------------------------------------------

    /// <summary>
    /// Adjust Unity heightmap resolution of selected Terrain Data object to new specified value
    /// </summary>
    /// <param name="tData">Terrain data asset reference which stores the heightmap information for the terrain (assigned as a new instance).</param>
    /// <param name="newHeightmapResolution">New Unity heightmap resolution value.</param>
    public static TerrainData AdjustHeightmapResolution(TerrainData tData, int newHeightmapResolution)
    {
        if (tData != null)
        {
            // All samples are taken from the old heightmap before heightmapResolution is
            // reassigned, because the assignment replaces the stored heights.
            float[,] heights = new float[newHeightmapResolution, newHeightmapResolution];
            // Size is captured here so it can be restored after the resolution change, which can
            // alter the terrain size.
            float terrainSizeX = tData.size.x;
            float terrainSizeY = tData.size.y;
            for (int x = 0; x < newHeightmapResolution; x++)
            {
                for (int y = 0; y < newHeightmapResolution; y++)
                {
                    // Dividing by resolution - 1 puts the last sample exactly on the far edge. For
                    // example, with 513, x = 512 gives 1.0 and x = 256 gives 0.5.
                    xPos = (float)x / (float)(newHeightmapResolution - 1);
                    yPos = (float)y / (float)(newHeightmapResolution - 1);
                    // Unity heightmap arrays are indexed [z, x], so the second index (y) is passed
                    // as the normalised x position.
                    heights[x, y] = tData.GetInterpolatedHeight(yPos, xPos);
                    // GetInterpolatedHeight returns world units, but SetHeights expects 0-1 values
                    // relative to size.y. For example, 300 on a 600-high terrain becomes 0.5.
                    heights[x, y] /= terrainSizeY;
                }
            }

            // set new heightmap resolution for Terrain in Unity
            tData.heightmapResolution = newHeightmapResolution;

            // LOD rebuild is deferred; ApplyDelayedHeightmapLOD
            // (ApplyDelayedHeightmapModification) must be called afterwards to update the terrain.
            tData.SetHeightsDelayLOD(0, 0, heights);

            // preserve Terrain size dimensions
            tData.size = new Vector3(terrainSizeX, terrainSizeY, terrainSizeX);
        }
        // The same TerrainData instance is returned; a null input is returned unchanged.
        return tData;
    }

    /// <summary>
    /// Get AutoTerrain's Terrain Data heightmap reference from a LBLandscape object's list of Terrains based upon cell heightmap coordinates
    /// </summary>
    /// <param name="landscape">LBLandscape component attached to a GameObject with Terrain component(s) as children</param>
    /// <param name="point">Coordinate location reference used</param>
    /// <param name="heightmapX">X heightmap coordinate [cell X position on original Terrain heightmap resolution (Landscape Builder convention is 'Z' axis)]</param>
    /// <param name="heightmapY">Y heightmap coordinate [cell Y position on original Terrain heightmap resolution (Landscape Builder convention is 'X' axis)]</param>
    /// <param name="showErrors"> Boolean to show error messages or not [suppressed by default]</param>
    public static TerrainData GetTerrainData(LBLandscape landscape, Vector3 point, int heightmapX, int heightmapY, bool showErrors = false)
    {
        TerrainData td = null;
        TerrainData td2 = null;
        Terrain[] tTerrainArray;
        Vector3 loc;
        float xbounds = 0f;

        if (landscape != null)
        {
            GameObject g = landscape.gameObject;
            if (g != null)
            {
                tTerrainArray = g.GetComponentsInChildren<Terrain>();
                if (tTerrainArray != null)
                {

                    for (int i = 0; i < tTerrainArray.Length; i++)
                    {
                        td2 = tTerrainArray[i].terrainData;
                        loc = tTerrainArray[i].transform.position;
                        xbounds = td2.size.x;

                        // The z extent also uses size.x, so terrains are treated as square.
                        Rect r = Rect.MinMaxRect(loc.x, loc.z, loc.x + xbounds, loc.z + xbounds);

                        // tests validity of specified point on terrain against terrain bounds
                        if (point.x >= r.xMin && point.x <= r.xMax && point.z >= r.yMin && point.z <= r.yMax)
                        {
                            // use InverseLerp to determine cell positions
                            float ux = Mathf.InverseLerp(loc.x, loc.x + xbounds, point.x);
                            float uz = Mathf.InverseLerp(loc.z, loc.z + xbounds, point.z);

                            // the following are the heightmap mapping positions rounded to the nearest integer (heightmapResolution - 1)
                            int mapX = Mathf.RoundToInt(ux * (heightmapResolution - 1));
                            // heightmapResolution is the shared static field, not td2's own value,
                            // so it must already hold this landscape's resolution.
                            int mapZ = Mathf.RoundToInt(uz * (heightmapResolution - 1));
                            // A terrain is returned only if the point lies inside it and its
                            // rounded cell matches the requested one. Otherwise the search goes
                            // on, and null is returned if nothing matches.
                            if (mapX == heightmapX && mapZ == heightmapY)
                            {
                                td = td2;
                                break;
                            }
                        }
                    }
                }
                else if (showErrors) { Debug.LogError("LBLandscapeTerrain.GetTerrainData - no terrains attached to selected landscape"); }
            }
            else if (showErrors) { Debug.LogError("LBLandscapeTerrain.GetTerrainData - landscape parent gameobject is null"); }
        }
        else if (showErrors) { Debug.LogError("LBLandscapeTerrain.GetTerrainData - landscape script object is null"); }
        return td;
    }

    /// <summary>
    /// Call ApplyDelayedHeightmapModification() function on all linked landscape Terrains to flush preceding LOD operations
    /// </summary>
    /// <param name="landscapeTerrains">Reference array of Terrain objects assigned to component (via AwakeAssignTerrains())</param>
    public static void ApplyDelayedHeightmapLOD(Terrain[] landscapeTerrains)
    {
        if (landscapeTerrains != null)
        { 
            foreach (Terrain t in landscapeTerrains)
            {
                t.ApplyDelayedHeightmapModification();
            } 
        }
    }
}
