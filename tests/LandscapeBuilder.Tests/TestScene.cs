using UnityEngine;
using Xunit;

// The engine stand-in's scene and Landscape Builder's loop variables are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds scenes for the tests the way the editor does, and clears the scene between tests
/// </summary>
public static class TestScene
{
    /// <summary>
    /// Destroys every active GameObject of the scene
    /// </summary>
    public static void Clear()
    {
        Transform transform;
        // Every GameObject has a Transform, so the loop ends once none is left. DestroyImmediate
        // removes the object at once; with Destroy the next find would return the same Transform
        // again and the loop would not end.
        while ((transform = Object.FindObjectOfType<Transform>()) != null) { Object.DestroyImmediate(transform.gameObject); }
    }

    /// <summary>
    /// A cleared scene with a GameObject holding LBLandscape at position and count x count child terrains,
    /// each of resolution x resolution heights, width metres wide and height metres high
    /// </summary>
    public static LBLandscape CreateLandscape(string name, Vector3 position, int count, float width = 100f, float height = 100f, int resolution = 33, bool clear = true)
    {
        if (clear) { Clear(); }
        GameObject landscapeObj = new GameObject(name);
        landscapeObj.transform.position = position;
        LBLandscape landscape = landscapeObj.AddComponent<LBLandscape>();
        // The landscape covers the whole grid, e.g. count 3 with width 100 gives 300 x 300 m.
        landscape.size = new Vector2(width * count, width * count);
        for (int x = 0; x < count; x++)
        {
            for (int z = 0; z < count; z++)
            {
                // x and z are appended without a separator, so the names stay distinct only while
                // count is at most 10.
                Terrain terrain = new GameObject(name + " Terrain" + x + z).AddComponent<Terrain>();
                terrain.transform.parent = landscapeObj.transform;
                // The terrains are laid out in world space from the landscape's position, one
                // width apart on X and Z.
                terrain.transform.position = position + new Vector3(width * x, 0f, width * z);
                terrain.terrainData = new TerrainData();
                terrain.terrainData.heightmapResolution = resolution;
                terrain.terrainData.size = new Vector3(width, height, width);
            }
        }
        return landscape;
    }

    /// <summary>
    /// Sets every height of the terrain data to the normalised height
    /// </summary>
    public static void SetFlat(TerrainData tData, float normalisedHeight) { SetHeightsAlongX(tData, x => normalisedHeight); }

    /// <summary>
    /// Sets the normalised heights of the terrain data as a function of the fraction (0..1) along X
    /// </summary>
    public static void SetHeightsAlongX(TerrainData tData, System.Func<float, float> heightAtX)
    {
        int resolution = tData.heightmapResolution;
        float[,] heights = new float[resolution, resolution];
        // Heights are indexed [z, x]. Dividing by resolution - 1 puts the first column at 0 and
        // the last at 1, e.g. steps of 1/32 for 33 heights.
        for (int z = 0; z < resolution; z++) { for (int x = 0; x < resolution; x++) { heights[z, x] = heightAtX(x / (resolution - 1f)); } }
        tData.SetHeights(0, 0, heights);
    }
}
