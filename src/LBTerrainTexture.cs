using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A texture of the landscape and the rules that say where it is painted on the terrains
/// </summary>
public class LBTerrainTexture
{
    /// <summary>How the texture's influence is worked out at each point of the terrain</summary>
    public enum TexturingMode
    {
        /// <summary>
        /// The members and their order match LBTerrainGrass.GrassPlacingMode.
        /// </summary>
        Height,
        Inclination,
        HeightAndInclination,
        ConstantInfluence,
        /// <summary>
        /// The Map modes read map, mapColour and mapTolerance, or the per-channel tolerances and
        /// weights when useAdvancedMapTolerance is set.
        /// </summary>
        Map,
        HeightInclinationMap
    }

    /// <summary>The albedo texture</summary>
    public Texture2D texture;
    /// <summary>The normal map</summary>
    public Texture2D normalMap;
    /// <summary>The height map (used by Relief Terrain Pack)</summary>
    public Texture2D heightMap;
    /// <summary>Size in metres of one tile of the texture</summary>
    public Vector2 tileSize = new Vector2(25f, 25f);
    /// <summary>Smoothness 0-1</summary>
    public float smoothness;
    /// <summary>Metallic 0-1</summary>
    public float metallic;
    /// <summary>How the texture's influence is worked out</summary>
    public TexturingMode texturingMode = TexturingMode.Height;
    /// <summary>Lowest height, normalised 0-1 of the terrain height</summary>
    public float minHeight = 0f;
    /// <summary>Highest height, normalised 0-1 of the terrain height</summary>
    public float maxHeight = 1f;
    /// <summary>Lowest inclination in degrees</summary>
    public float minInclination = 0f;
    /// <summary>Highest inclination in degrees</summary>
    public float maxInclination = 90f;
    /// <summary>Multiplier of the texture's influence</summary>
    public float strength = 1f;
    /// <summary>Break up the texture with noise</summary>
    public bool useNoise;
    /// <summary>Size in metres of the noise</summary>
    public float noiseTileSize = 100f;
    /// <summary>Offset of the noise (set when texturing)</summary>
    public float noiseOffset;
    /// <summary>With noise, set weak influences almost to 0 and strong ones to 1</summary>
    public bool isMinimalBlendingEnabled;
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
    /// <summary>Use the per-channel map tolerances and weights</summary>
    public bool useAdvancedMapTolerance;
    /// <summary>Advanced tolerance 0-255 of the red channel</summary>
    public int mapToleranceRed;
    /// <summary>Advanced tolerance 0-255 of the green channel</summary>
    public int mapToleranceGreen;
    /// <summary>Advanced tolerance 0-255 of the blue channel</summary>
    public int mapToleranceBlue;
    /// <summary>Advanced tolerance 0-255 of the alpha channel</summary>
    public int mapToleranceAlpha;
    /// <summary>Weight of the red channel</summary>
    public float mapWeightRed = 1f;
    /// <summary>Weight of the green channel</summary>
    public float mapWeightGreen = 1f;
    /// <summary>Weight of the blue channel</summary>
    public float mapWeightBlue = 1f;
    /// <summary>Weight of the alpha channel</summary>
    public float mapWeightAlpha = 1f;
    /// <summary>Curve from the map colour match (0-1) to the influence (0-1)</summary>
    public AnimationCurve mapToleranceBlendCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    /// <summary>Leave the texture out</summary>
    public bool isDisabled;
    /// <summary>Filters that restrict where the texture is applied</summary>
    public List<LBTextureFilter> filterList = new List<LBTextureFilter>();

    /// <summary>
    /// The splat prototypes of the textures, in the same order
    /// </summary>
    public static List<SplatPrototype> ToSplatPrototypeList(List<LBTerrainTexture> terrainTextureList)
    {
        // Only the texture, normal map, tile size, smoothness and metallic are copied. The height
        // map and placement rules stay on LBTerrainTexture. The result keeps the count and order
        // of the list, so texture index i is splat layer i. A null list throws.
        return terrainTextureList.ConvertAll(terrainTexture => new SplatPrototype
        {
            texture = terrainTexture.texture, normalMap = terrainTexture.normalMap, tileSize = terrainTexture.tileSize,
            smoothness = terrainTexture.smoothness, metallic = terrainTexture.metallic
        });
    }

    /// <summary>
    /// Terrain textures made from splat prototypes (which may be null), in the same order; never null
    /// </summary>
    public static List<LBTerrainTexture> ToLBTerrainTextureList(SplatPrototype[] splatPrototypes)
    {
        List<LBTerrainTexture> terrainTextureList = new List<LBTerrainTexture>();
        // A null array gives an empty list, never null.
        if (splatPrototypes == null) { return terrainTextureList; }
        foreach (SplatPrototype splatPrototype in splatPrototypes)
        {
            // Placement rules get the field defaults: Height mode, heights 0-1, inclination 0-90
            // degrees and strength 1. A round trip through splat prototypes therefore loses them.
            terrainTextureList.Add(new LBTerrainTexture
            {
                texture = splatPrototype.texture, normalMap = splatPrototype.normalMap, tileSize = splatPrototype.tileSize,
                smoothness = splatPrototype.smoothness, metallic = splatPrototype.metallic
            });
        }
        return terrainTextureList;
    }

    /// <summary>
    /// The minimum heights (normalised 0-1) of the textures
    /// </summary>
    public static float[] GetMinHeightsArray(List<LBTerrainTexture> terrainTextureList)
    {
        // Each array index matches the texture at the same index of the list.
        return terrainTextureList.ConvertAll(terrainTexture => terrainTexture.minHeight).ToArray();
    }

    /// <summary>
    /// The maximum heights (normalised 0-1) of the textures
    /// </summary>
    /// <param name="terrainHeight">Height of the terrain in metres (the heights are already normalised to it)</param>
    public static float[] GetMaxHeightsArray(List<LBTerrainTexture> terrainTextureList, float terrainHeight)
    {
        return terrainTextureList.ConvertAll(terrainTexture => terrainTexture.maxHeight).ToArray();
    }

    /// <summary>
    /// The minimum inclinations (degrees) of the textures
    /// </summary>
    public static float[] GetMinInclinationArray(List<LBTerrainTexture> terrainTextureList)
    {
        // Inclinations are returned in degrees as stored.
        return terrainTextureList.ConvertAll(terrainTexture => terrainTexture.minInclination).ToArray();
    }

    /// <summary>
    /// The maximum inclinations (degrees) of the textures
    /// </summary>
    public static float[] GetMaxInclinationArray(List<LBTerrainTexture> terrainTextureList)
    {
        return terrainTextureList.ConvertAll(terrainTexture => terrainTexture.maxInclination).ToArray();
    }
}
