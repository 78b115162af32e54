/*
 * The tests run TextureTerrain through the Texture helper, which replaces the landscape's texture
 * list, textures the one terrain's data, and reads back all 33 x 33 alphamap weights indexed [z,
 * x, layer]. Heights are set first with SetFlat or SetHeightsAlongX, since the height, inclination
 * and map rules read them while texturing. NameAt and the direct calls then ask the landscape
 * which texture is found at a world position, which equals a terrain position here because the
 * landscape sits at the origin. The cases cover each texturing mode, strengths, map tolerances,
 * noise, area filters, disabled textures and the splat map export, and most asserts check worked
 * weights at chosen cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using TexturingMode = LBTerrainTexture.TexturingMode;

/// <summary>
/// TextureTerrain and the texture look-ups on a one-terrain landscape of 100 x 100 m, 100 m high, with 33 x 33 heights and splat maps
/// </summary>
public class TextureTerrainTests
{
    /// <summary>
    /// Rebuilt for every test by the constructor, together with a cleared scene.
    /// </summary>
    private LBLandscape landscape;
    private Terrain terrain;
    private TerrainData tData;

    public TextureTerrainTests()
    {
        landscape = TestScene.CreateLandscape("Landscape", Vector3.zero, 1);
        terrain = landscape.GetComponentInChildren<Terrain>();
        tData = terrain.terrainData;
        // Matching the 33 heights, alphamap cell (z, x) lies where height (z, x) does: cell x sits
        // at x / 32 of the 100 m, so cell 8 is 25 m in.
        tData.alphamapResolution = 33;
    }

    /// <summary>
    /// The name is what the splat prototypes and the name look-ups report; a 4 x 4 texture is
    /// enough for that.
    /// </summary>
    private static LBTerrainTexture NewTexture(string name, TexturingMode texturingMode, float strength = 1f)
    {
        LBTerrainTexture terrainTexture = new LBTerrainTexture { texture = new Texture2D(4, 4), texturingMode = texturingMode, strength = strength };
        terrainTexture.texture.name = name;
        return terrainTexture;
    }

    /// <summary>
    /// The list is replaced, not added to, so each call textures with exactly the given textures.
    /// </summary>
    private float[,,] Texture(params LBTerrainTexture[] textures)
    {
        landscape.terrainTexturesList = new List<LBTerrainTexture>(textures);
        LBLandscapeTerrain.TextureTerrain(tData, landscape.terrainTexturesList, terrain.transform.position, landscape.size, landscape.transform.position);
        return tData.GetAlphamaps(0, 0, 33, 33);
    }

    /// <summary>
    /// No height check, so the Y of the position and the tolerance play no part.
    /// </summary>
    private string NameAt(float x, float z) { return LBLandscapeTerrain.GetTextureNameAtPosition(landscape, new Vector3(x, 0f, z), false, 0f, false); }

    // Textures a ramp (heights 0..1 along X) with Low up to half its height and High above
    private void TextureRamp()
    {
        LBTerrainTexture low = NewTexture("Low", TexturingMode.Height);
        low.maxHeight = 0.5f;
        LBTerrainTexture high = NewTexture("High", TexturingMode.Height);
        high.minHeight = 0.5f;
        // The height at a cell equals its fraction along X, so cell x is at height x / 32 and Low
        // and High meet at cell 16.
        TestScene.SetHeightsAlongX(tData, x => x);
        Texture(low, high);
    }

    [Fact]
    public void TextureTerrain_ConstantInfluenceStrengths_WeighTheTexturesEverywhere()
    {
        // Constant strengths 1 and 3 come out as shares of their sum: 1 / 4 and 3 / 4 at every
        // cell.
        float[,,] alphamaps = Texture(NewTexture("Sand", TexturingMode.ConstantInfluence, 1f), NewTexture("Rock", TexturingMode.ConstantInfluence, 3f));

        // The splat prototypes follow the order of the texture list.
        Assert.Equal(new[] { "Sand", "Rock" }, Array.ConvertAll(tData.splatPrototypes, splat => splat.texture.name));
        for (int z = 0; z < 33; z++)
        {
            for (int x = 0; x < 33; x++) { Assert.Equal(0.25f, alphamaps[z, x, 0], 5); Assert.Equal(0.75f, alphamaps[z, x, 1], 5); }
        }
        Vector3 position = new Vector3(30f, 0f, 70f);
        Assert.Equal("Rock", LBLandscapeTerrain.GetTextureNameAtPosition(landscape, position, false, 0f, false));
        // The name matches in any case, and a weight equal to the minimum of 0.75 still counts.
        Assert.True(LBLandscapeTerrain.IsTextureNameAtPosition(landscape, position, "ROCK", false, 0f, 0.75f, false));
        // Sand weighs 0.25 there, below the asked 0.3.
        Assert.False(LBLandscapeTerrain.IsTextureNameAtPosition(landscape, position, "Sand", false, 0f, 0.3f, false));
        // A texture the terrain doesn't have fails even at a minimum weight of 0.
        Assert.False(LBLandscapeTerrain.IsTextureNameAtPosition(landscape, position, "Grass", false, 0f, 0f, false));
    }

    [Fact]
    public void TextureTerrain_HeightTexturesOfTheTwoHalves_SplitARamp()
    {
        TextureRamp();
        float[,,] alphamaps = tData.GetAlphamaps(0, 0, 33, 33);

        // heights 0..1 along X: the curves weigh each texture fully between 10% and 90% of its range (and 0 at its ends)
        for (int z = 0; z < 33; z++)
        {
            // The last column and the three cells within 0.05 of the middle, 15 to 17, are
            // skipped; below them Low weighs 1, above them High does.
            for (int x = 0; x < 32; x++) { if (Math.Abs(x / 32f - 0.5f) > 0.05f) { Assert.Equal(x < 16 ? 1f : 0f, alphamaps[z, x, 0], 4); Assert.Equal(x < 16 ? 0f : 1f, alphamaps[z, x, 1], 4); } }
        }
        // Only X matters on the ramp: X 20 m is height 0.2, in Low's range, and X 80 m is 0.8, in
        // High's.
        Assert.Equal("Low", NameAt(20f, 90f));
        Assert.Equal("High", NameAt(80f, 10f));
    }

    [Theory]
    [InlineData(TexturingMode.Inclination, 0f, 1f, 0f, 30f, true, false)]
    [InlineData(TexturingMode.Inclination, 0f, 1f, 40f, 90f, false, true)]
    [InlineData(TexturingMode.HeightAndInclination, 0f, 0.12f, 40f, 90f, false, false)]
    [InlineData(TexturingMode.HeightAndInclination, 0.12f, 1f, 40f, 90f, false, true)]
    public void TextureTerrain_InclinationRules_PickTheGentleOrTheSteepSlope(TexturingMode mode, float minHeight, float maxHeight, float minInclination, float maxInclination, bool onGentle, bool onSteep)
    {
        // X 0..0.5 rises 10 m over 50 m (11.3 degrees), X 0.5..1 rises 80 m over 50 m (58 degrees)
        TestScene.SetHeightsAlongX(tData, x => x <= 0.5f ? 0.2f * x : 0.1f + 1.6f * (x - 0.5f));
        // Cases: 0..30 degrees takes only the gentle part and 40..90 only the steep part. With
        // height 0..0.12 the steep cells checked lie from height 0.3 up, so that rule finds
        // nothing; with 0.12..1 it finds the steep part.
        LBTerrainTexture rule = NewTexture("Rule", mode);
        rule.minHeight = minHeight; rule.maxHeight = maxHeight; rule.minInclination = minInclination; rule.maxInclination = maxInclination;

        // Where the rule weighs 1, the tiny base leaves it 1 / 1.001, about 0.999, and where the
        // rule weighs 0 the base takes everything.
        float[,,] alphamaps = Texture(rule, NewTexture("Base", TexturingMode.ConstantInfluence, 0.001f));

        for (int z = 0; z < 33; z++)
        {
            // Cells 3 to 13 lie inside the gentle part, away from the edge and the bend at cell
            // 16; cells 20 to 29 lie inside the steep part.
            for (int x = 3; x <= 13; x++) { Assert.Equal(onGentle ? 0.999f : 0f, alphamaps[z, x, 0], 3); }
            for (int x = 20; x <= 29; x++) { Assert.Equal(onSteep ? 0.999f : 0f, alphamaps[z, x, 0], 3); }
        }
    }

    [Theory]
    [InlineData(TexturingMode.Map, 255, 0, 10, false, false, false, 0f, 0.5f)]
    [InlineData(TexturingMode.Map, 255, 30, 60, false, false, false, 0f, 0.45455f)]   // average variation 10 of 60: weight 5/6
    [InlineData(TexturingMode.Map, 0, 255, 10, false, false, false, 0f, 0f)]         // no pixel matches
    [InlineData(TexturingMode.Map, 0, 255, 10, true, false, false, 0f, 0.5f)]
    [InlineData(TexturingMode.Map, 255, 0, 10, true, false, false, 0f, 0f)]
    [InlineData(TexturingMode.Map, 255, 30, 60, false, true, false, 0f, 0.3333f)]    // path: variation 30 of 60, weight 0.5
    [InlineData(TexturingMode.Map, 250, 0, 0, false, false, true, 0f, 0.4667f)]      // advanced: variation 5/4 of 10, weight 0.875
    [InlineData(TexturingMode.HeightInclinationMap, 255, 0, 10, false, false, false, 0.1f, 0.5f)]
    [InlineData(TexturingMode.HeightInclinationMap, 255, 0, 10, false, false, false, 0.5f, 0f)]
    public void TextureTerrain_MapRules_WeighTheMatchOfTheMapColour(TexturingMode mode, int red, int green, int tolerance, bool inverse, bool isPath, bool advanced, float minHeight, float expected)
    {
        // a 45 degree ramp, a one-colour map matched against red, and a constant texture of weight 1
        TestScene.SetHeightsAlongX(tData, x => x);
        // Every pixel has the same colour, so whichever part of the map a cell samples gives the
        // same match.
        Texture2D map = new Texture2D(8, 8);
        for (int y = 0; y < 8; y++) { for (int x = 0; x < 8; x++) { map.SetPixel(x, y, new Color32((byte)red, (byte)green, 0, 255)); } }
        LBTerrainTexture rule = NewTexture("Rule", mode);
        rule.map = map; rule.mapColour = new Color(1f, 0f, 0f, 1f); rule.mapTolerance = tolerance; rule.mapInverse = inverse; rule.mapIsPath = isPath;
        // The per-channel tolerances of 10 are used only by the advanced case.
        rule.useAdvancedMapTolerance = advanced; rule.mapToleranceRed = rule.mapToleranceGreen = rule.mapToleranceBlue = rule.mapToleranceAlpha = 10;
        // The ramp is 45 degrees, within 30..60. Height 0.25 passes the range 0.1..0.5 but not
        // 0.5..0.9, which decides the two HeightInclinationMap cases.
        rule.minHeight = minHeight; rule.maxHeight = minHeight + 0.4f; rule.minInclination = 30f; rule.maxInclination = 60f;

        // Beside the base of weight 1, a rule weight w comes out as w / (w + 1): 1 gives 0.5, 5/6
        // gives 5/11, 0.5 gives 1/3 and 0.875 gives 0.4667.
        float[,,] alphamaps = Texture(rule, NewTexture("Base", TexturingMode.ConstantInfluence));

        // height 0.25 at X = 8/32
        Assert.Equal(expected, alphamaps[16, 8, 0], 3);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TextureTerrain_NoiseAndMinimalBlending_VaryTheWeightWithinBounds(bool isMinimalBlendingEnabled)
    {
        LBTerrainTexture noisy = NewTexture("Noisy", TexturingMode.ConstantInfluence);
        // Noise tiles of 20 m over the 100 m terrain give several tiles, so the sampled weights
        // spread over the range.
        noisy.useNoise = true; noisy.noiseTileSize = 20f; noisy.isMinimalBlendingEnabled = isMinimalBlendingEnabled;

        float[,,] alphamaps = Texture(noisy, NewTexture("Base", TexturingMode.ConstantInfluence));

        // noise weights 0.1..1 beside 1 give 0.09..0.5; minimal blending sets those above 0.49 (0.33) to 1 (0.5)
        List<float> weights = new List<float>();
        for (int z = 0; z < 33; z++) { for (int x = 0; x < 33; x++) { weights.Add(alphamaps[z, x, 0]); } }
        // The lower bound is 0.1 / 1.1 at the least noise weight; the upper is the even share at a
        // noise weight of 1.
        Assert.All(weights, weight => Assert.InRange(weight, 0.0908f, 0.5001f));
        Assert.Contains(weights, weight => weight < 0.3f);
        // With minimal blending no weight is left between 0.329 and 0.4999; without it some
        // weights fall there.
        Assert.Equal(isMinimalBlendingEnabled, !weights.Exists(weight => weight > 0.3290f && weight < 0.4999f));
        Assert.True(!isMinimalBlendingEnabled || weights.Exists(weight => weight > 0.4999f));
    }

    [Theory]
    [InlineData(LBTextureFilter.FilterMode.AND, "Base", "Base", "Base")]
    [InlineData(LBTextureFilter.FilterMode.OR, "Ruled", "Base", "Ruled")]
    public void TextureTerrain_AreaFilters_KeepTheTextureInsideTheirAreas(LBTextureFilter.FilterMode filterMode, string left, string middle, string right)
    {
        LBTerrainTexture ruled = NewTexture("Ruled", TexturingMode.ConstantInfluence);
        // Two areas, X 0..30 and X 70..100 over the full Z: AND needs a point in both, which none
        // is, so the ruled texture goes everywhere unweighted and Base wins. OR keeps it in either
        // area and leaves the middle to Base.
        ruled.filterList.Add(new LBTextureFilter { filterMode = filterMode, areaRect = new Rect(0f, 0f, 30f, 100f) });
        ruled.filterList.Add(new LBTextureFilter { filterMode = filterMode, areaRect = new Rect(70f, 0f, 30f, 100f) });

        // Base's strength of 0.5 is below the ruled texture's 1, so the ruled texture is the one
        // found wherever its filters let it weigh.
        Texture(ruled, NewTexture("Base", TexturingMode.ConstantInfluence, 0.5f));

        foreach (float z in new[] { 10f, 90f })
        {
            Assert.Equal(left, NameAt(15f, z));
            Assert.Equal(middle, NameAt(50f, z));
            Assert.Equal(right, NameAt(85f, z));
        }
    }

    // heights outside every texture's range: no texture weighs there, so the alphamap holds 0 and no texture is found
    [Fact]
    public void TextureTerrain_NoTextureRuleMatches_LeavesZeroWeights()
    {
        // The whole terrain is at 0.5, above Low's top of 0.3.
        TestScene.SetFlat(tData, 0.5f);
        LBTerrainTexture low = NewTexture("Low", TexturingMode.Height);
        low.maxHeight = 0.3f;

        float[,,] alphamaps = Texture(low);

        Assert.Equal(0f, alphamaps[16, 16, 0]);
        Assert.Equal(string.Empty, NameAt(50f, 50f));
    }

    [Fact]
    public void TextureTerrain_DisabledTexturesAndNoTerrainData_AreLeftOut()
    {
        // A strength of 100 would outweigh Sand if the disabled texture counted.
        LBTerrainTexture disabled = NewTexture("Disabled", TexturingMode.ConstantInfluence, 100f);
        disabled.isDisabled = true;

        float[,,] alphamaps = Texture(disabled, NewTexture("Sand", TexturingMode.ConstantInfluence));

        Assert.Single(tData.splatPrototypes);
        // Sand is left as the only layer and takes the full weight.
        Assert.Equal(1f, alphamaps[5, 5, 0]);
        // With only disabled textures the terrain ends with no splat prototypes and no alphamap
        // layers.
        Texture(disabled);
        Assert.Empty(tData.splatPrototypes);
        Assert.Equal(0, tData.alphamapLayers);
        // Without terrain data TextureTerrain returns null.
        Assert.Null(LBLandscapeTerrain.TextureTerrain(null, new List<LBTerrainTexture> { disabled }, Vector3.zero, landscape.size, Vector3.zero));
    }

    [Fact]
    public void GetTextureFromSplatmap_PacksTheWeightsIntoTheColourChannels()
    {
        TextureRamp();

        // Splat map 0 holds layers 0 to 3 in red, green, blue and alpha.
        Texture2D splatTexture = LBLandscapeTerrain.GetTextureFromSplatmap(landscape, terrain, 0, false);

        Assert.Equal(terrain.name + "_splat0", splatTexture.name);
        // Pixel X follows terrain X: X 4 is at height 4 / 32 on the ramp, in Low's range, and X 27
        // is at 27 / 32, in High's.
        Color32 lowCorner = splatTexture.GetPixel(4, 25), highCorner = splatTexture.GetPixel(27, 6);
        Assert.InRange(lowCorner.r, 254, 255); Assert.Equal(0, lowCorner.g);
        Assert.Equal(0, highCorner.r); Assert.InRange(highCorner.g, 254, 255);
        // With two layers, blue and alpha stay 0.
        Assert.Equal(0, highCorner.b + highCorner.a);
        // Two layers need no second splat map, so index 1 gives null, as does a null terrain or
        // landscape.
        Assert.Null(LBLandscapeTerrain.GetTextureFromSplatmap(landscape, terrain, 1, false));
        Assert.Null(LBLandscapeTerrain.GetTextureFromSplatmap(landscape, null, 0, false));
        Assert.Null(LBLandscapeTerrain.GetTextureFromSplatmap(null, terrain, 0, false));
    }

    [Fact]
    public void GetAndIsTextureNameAtPosition_WithHeightCheck_FindOnlyAtTheTerrainHeight()
    {
        // At 0.5 of 100 m the surface is 50 m high everywhere.
        TestScene.SetFlat(tData, 0.5f);
        Texture(NewTexture("Sand", TexturingMode.ConstantInfluence));

        // the terrain is 50 m high there
        Assert.Equal("Sand", LBLandscapeTerrain.GetTextureNameAtPosition(landscape, new Vector3(40f, 50.5f, 60f), true, 1f, false));
        // A tolerance of 1 m finds the texture at 50.5 and 49.5 but not at 52 or 48.
        Assert.True(LBLandscapeTerrain.IsTextureNameAtPosition(landscape, new Vector3(40f, 49.5f, 60f), "Sand", true, 1f, 0.5f, false));
        Assert.Equal(string.Empty, LBLandscapeTerrain.GetTextureNameAtPosition(landscape, new Vector3(40f, 52f, 60f), true, 1f, false));
        Assert.False(LBLandscapeTerrain.IsTextureNameAtPosition(landscape, new Vector3(40f, 48f, 60f), "Sand", true, 1f, 0.5f, false));
        // X 140 lies beyond the 100 m terrain, so nothing is found there.
        Assert.Equal(string.Empty, LBLandscapeTerrain.GetTextureNameAtPosition(landscape, new Vector3(140f, 50f, 60f), false, 0f, false));
        Assert.Equal(string.Empty, LBLandscapeTerrain.GetTextureNameAtPosition(null, Vector3.zero, false, 0f, false));
        // raised 20 m: the terrain is 70 m high there in the world
        terrain.transform.position = new Vector3(0f, 20f, 0f);
        // The check follows the terrain's world Y, so the same tolerance now applies around 70 m.
        Assert.Equal("Sand", LBLandscapeTerrain.GetTextureNameAtPosition(landscape, new Vector3(40f, 70.5f, 60f), true, 1f, false));
        Assert.True(LBLandscapeTerrain.IsTextureNameAtPosition(landscape, new Vector3(40f, 69.5f, 60f), "Sand", true, 1f, 0.5f, false));
    }
}
