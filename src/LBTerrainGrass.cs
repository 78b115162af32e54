using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grass type of the landscape and the rules that say where it grows on the terrains
/// </summary>
public class LBTerrainGrass
{
    /// <summary>How the places for the grass are chosen</summary>
    public enum GrassPlacingMode
    {
        /// <summary>
        /// The members and their order match LBTerrainTexture.TexturingMode.
        /// </summary>
        Height,
        Inclination,
        HeightAndInclination,
        ConstantInfluence,
        Map,
        /// <summary>
        /// This combines the height, inclination and map rules.
        /// </summary>
        HeightInclinationMap
    }

    /// <summary>How the edges of grass patches fade: smoothly, or at once</summary>
    public enum GrassPatchFadingMode
    {
        /// <summary>
        /// The choice between smooth and instant fading applies only at the edges of grass patches.
        /// </summary>
        SmoothPatchFade,
        InstantPatchFade
    }

    /// <summary>The grass texture</summary>
    public Texture2D texture;
    /// <summary>How the places for the grass are chosen</summary>
    public GrassPlacingMode grassPlacingMode = GrassPlacingMode.HeightAndInclination;
    /// <summary>Lowest height, normalised 0-1 of the terrain height</summary>
    public float minPopulatedHeight = 0f;
    /// <summary>Highest height, normalised 0-1 of the terrain height</summary>
    public float maxPopulatedHeight = 1f;
    /// <summary>Lowest inclination in degrees</summary>
    public float minInclination = 0f;
    /// <summary>Highest inclination in degrees</summary>
    public float maxInclination = 30f;
    /// <summary>Most grass per detail patch cell (scaled by the terrain area)</summary>
    public int density = 4;
    /// <summary>How the edges of grass patches fade</summary>
    public GrassPatchFadingMode grassPatchFadingMode = GrassPatchFadingMode.SmoothPatchFade;
    /// <summary>Break up the grass with noise</summary>
    public bool useNoise = true;
    /// <summary>Size in metres of the noise</summary>
    public float noiseTileSize = 100f;
    /// <summary>Number of octaves of the noise</summary>
    public int noiseOctaves = 5;
    /// <summary>Share 0-1 of the noise where grass grows</summary>
    public float grassPlacementCutoff = 0.65f;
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
    /// <summary>Leave the grass out</summary>
    public bool isDisabled;
    /// <summary>Filters that restrict where the grass grows</summary>
    public List<LBFilter> filterList = new List<LBFilter>();

    /// <summary>
    /// The detail prototypes of the grasses, in the same order
    /// </summary>
    public static List<DetailPrototype> ToDetailPrototypeList(List<LBTerrainGrass> terrainGrassList)
    {
        // Only the texture goes into the prototype, so other DetailPrototype settings keep their
        // defaults. Heights, inclination, noise, map and filters stay on LBTerrainGrass. The
        // result keeps the count and order of the list, so grass index i is detail layer i. A null
        // list throws.
        return terrainGrassList.ConvertAll(terrainGrass => new DetailPrototype { prototypeTexture = terrainGrass.texture });
    }
}
