using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tree type of the landscape and the rules that say where it is placed on the terrains
/// </summary>
public class LBTerrainTree
{
    /// <summary>How the places for the tree are chosen</summary>
    public enum TreePlacingMode
    {
        /// <summary>
        /// Each value's number comes from its place in the list (Height is 0, HeightInclinationMap
        /// is 5), so adding a value in the middle renumbers every value after it.
        /// </summary>
        Height,
        Inclination,
        HeightAndInclination,
        ConstantInfluence,
        Map,
        HeightInclinationMap
    }

    /// <summary>How the trees are scaled</summary>
    public enum TreeScalingMode
    {
        Constant,
        ScaleByTerrainHeight
    }

    /// <summary>Best placement tries more places for each tree; fastest placement tries one</summary>
    public enum TreePlacementSpeed
    {
        BestPlacement,
        FastestPlacement
    }

    /// <summary>The tree prefab</summary>
    public GameObject prefab;
    /// <summary>Most trees placed per square kilometre</summary>
    public int maxTreesPerSqrKm = 1000;
    /// <summary>How the places for the tree are chosen</summary>
    public TreePlacingMode treePlacingMode = TreePlacingMode.HeightAndInclination;
    /// <summary>Lowest height, normalised 0-1 of the terrain height</summary>
    public float minHeight = 0f;
    /// <summary>Highest height, normalised 0-1 of the terrain height</summary>
    public float maxHeight = 1f;
    /// <summary>Lowest inclination in degrees</summary>
    public float minInclination = 0f;
    /// <summary>Highest inclination in degrees</summary>
    public float maxInclination = 30f;
    /// <summary>Closest distance in metres to other trees</summary>
    public float minProximity = 10f;
    /// <summary>Break up the forest with noise</summary>
    public bool useNoise = true;
    /// <summary>Size in metres of the noise</summary>
    public float noiseTileSize = 100f;
    /// <summary>Offset of the noise (set when placing)</summary>
    public float noiseOffset;
    /// <summary>Share 0-1 of the noise where trees are placed</summary>
    public float treePlacementCutoff = 0.65f;
    /// <summary>Vertical offset in metres of the trees</summary>
    public float offsetY = 0f;
    /// <summary>How the trees are scaled</summary>
    public TreeScalingMode treeScalingMode = TreeScalingMode.Constant;
    /// <summary>Smallest scale</summary>
    public float minScale = 0.8f;
    /// <summary>Largest scale</summary>
    public float maxScale = 1.2f;
    /// <summary>Scale the width the same as the height</summary>
    public bool lockWidthToHeight = true;
    /// <summary>The map texture for the Map modes</summary>
    public Texture2D map;
    /// <summary>The colour matched in the map</summary>
    public Color mapColour = Color.white;
    /// <summary>Tolerance 0-255 of the map colour match</summary>
    public int mapTolerance = 1;
    /// <summary>Invert the map match</summary>
    public bool mapInverse;
    /// <summary>The map holds a path whose edge pixels blend</summary>
    public bool mapIsPath;
    /// <summary>Curve from the map colour match (0-1) to the influence (0-1)</summary>
    public AnimationCurve mapToleranceBlendCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    /// <summary>Leave the tree out</summary>
    public bool isDisabled;
    /// <summary>Filters that restrict where the tree is placed</summary>
    public List<LBFilter> filterList = new List<LBFilter>();

    /// <summary>
    /// The tree prototypes of the trees, in the same order
    /// </summary>
    public static List<TreePrototype> ToTreePrototypeList(List<LBTerrainTree> terrainTreeList)
    {
        // Builds one prototype per tree, in the same order and including disabled trees, so
        // prototype i always belongs to terrainTreeList[i]. Only the prefab is set, and every
        // other prototype setting keeps its default. A null list throws, and an empty list gives
        // an empty list.
        return terrainTreeList.ConvertAll(terrainTree => new TreePrototype { prefab = terrainTree.prefab });
    }
}
