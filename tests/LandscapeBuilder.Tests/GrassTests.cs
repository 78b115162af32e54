/*
 * Checks how PopulateTerrainWithGrass fills detail layer 0 of a single terrain under each rule
 * that limits placement: density, height, inclination, map colour, patch fading, noise, texture
 * and area filters, and disabled or mapless entries. Each test shapes the terrain or the grass
 * entry, runs Populate, and reads cells back by their fraction of the terrain through HasGrass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using GrassPlacingMode = LBTerrainGrass.GrassPlacingMode;
using FilterMode = LBFilter.FilterMode;
using FilterType = LBFilter.FilterType;

/// <summary>
/// PopulateTerrainWithGrass on a one-terrain landscape of 100 x 100 m, 100 m high (1024 x 1024 detail cells)
/// </summary>
public class GrassTests
{
    private LBLandscape landscape;
    private Terrain terrain;
    private TerrainData tData;

    public GrassTests()
    {
        // The landscape starts at x = -50, so the area rect (0, 0, 50, 100) used later covers
        // fractions 0 to 0.5 of the terrain (world x -50 to 0), matching the lower half the filter
        // tests expect.
        landscape = TestScene.CreateLandscape("Landscape", new Vector3(-50f, 0f, 200f), 1);
        terrain = landscape.GetComponentInChildren<Terrain>();
        tData = terrain.terrainData;
        tData.SetDetailResolution(64, 16);
    }

    private static LBTerrainGrass NewGrass(GrassPlacingMode grassPlacingMode)
    {
        // Noise is off by default, so placement depends only on the rules each test sets.
        return new LBTerrainGrass { texture = new Texture2D(4, 4), grassPlacingMode = grassPlacingMode, useNoise = false };
    }

    private int[,] Populate(params LBTerrainGrass[] grasses)
    {
        LBLandscapeTerrain.PopulateTerrainWithGrass(tData, new List<LBTerrainGrass>(grasses), terrain.transform.position, landscape.size, landscape.transform.position);
        return tData.GetDetailLayer(0, 0, tData.detailWidth, tData.detailHeight, 0);
    }

    // Is there grass in the cells [z, x] whose fractions of the terrain lie within the ranges?
    private static bool HasGrass(int[,] layer, float xMin, float xMax, float zMin = 0f, float zMax = 1f)
    {
        // A fraction times 1023 gives a cell index, both ends included: 0.45 gives 460 and 0.55
        // gives 562, leaving a gap around the slope change at 0.5.
        for (int z = (int)(zMin * 1023); z <= (int)(zMax * 1023); z++)
        {
            for (int x = (int)(xMin * 1023); x <= (int)(xMax * 1023); x++) { if (layer[z, x] > 0) { return true; } }
        }
        return false;
    }

    [Fact]
    public void PopulateTerrainWithGrass_ConstantInfluence_GivesDensitiesUpToTheDensity()
    {
        LBTerrainGrass grass = NewGrass(GrassPlacingMode.ConstantInfluence);

        int[,] layer = Populate(grass);

        Assert.Same(grass.texture, tData.detailPrototypes[0].prototypeTexture);
        // Densities run from 0 up to 4 and average about 2.
        Assert.Equal(0, layer.Cast<int>().Min());
        Assert.Equal(4, layer.Cast<int>().Max());
        Assert.InRange(layer.Cast<int>().Average(), 1.95, 2.05);
        // a terrain of 2 x 2 km: four times the density
        tData.size = new Vector3(2000f, 100f, 2000f);
        Assert.Equal(16, Populate(grass).Cast<int>().Max());
    }

    /// <summary>
    /// The gentle half is 11.3 degrees and the steep half 58. A 40 to 90 degree range picks the
    /// steep half. A height cap of 0.12 leaves almost none of the steep half, whose heights start
    /// at 0.1, and the gentle half is too flat. The map modes keep only the red, gentle half.
    /// </summary>
    [Theory]
    [InlineData(GrassPlacingMode.Inclination, 0f, 1f, 40f, 90f, true, false, true)]
    [InlineData(GrassPlacingMode.HeightAndInclination, 0f, 0.12f, 40f, 90f, true, false, false)]
    [InlineData(GrassPlacingMode.Map, 0f, 1f, 0f, 90f, true, true, false)]
    [InlineData(GrassPlacingMode.Map, 0f, 1f, 0f, 90f, false, false, false)]
    [InlineData(GrassPlacingMode.HeightInclinationMap, 0f, 1f, 40f, 90f, true, false, false)]
    [InlineData(GrassPlacingMode.HeightInclinationMap, 0f, 1f, 0f, 30f, true, true, false)]
    public void PopulateTerrainWithGrass_PlacingModes_PickTheGentleOrTheSteepSlope(GrassPlacingMode mode, float minHeight, float maxHeight, float minInclination, float maxInclination, bool mapMatches, bool onGentle, bool onSteep)
    {
        // X 0..0.5 rises 10 m over 50 m (11.3 degrees), X 0.5..1 rises 80 m over 50 m (58 degrees); the map is red where X < 0.5
        TestScene.SetHeightsAlongX(tData, x => x <= 0.5f ? 0.2f * x : 0.1f + 1.6f * (x - 0.5f));
        LBTerrainGrass grass = NewGrass(mode);
        grass.minPopulatedHeight = minHeight; grass.maxPopulatedHeight = maxHeight; grass.minInclination = minInclination; grass.maxInclination = maxInclination;
        grass.map = new Texture2D(8, 8);
        // Pixel columns 0 to 3 of 8 are red, the half where X < 0.5.
        for (int y = 0; y < 8; y++) { for (int x = 0; x < 4; x++) { grass.map.SetPixel(x, y, new Color(1f, 0f, 0f, 1f)); } }
        grass.mapColour = mapMatches ? new Color(1f, 0f, 0f, 1f) : new Color(0f, 1f, 0f, 1f);

        int[,] layer = Populate(grass);

        Assert.Equal(onGentle, HasGrass(layer, 0f, 0.45f));
        // Grass must appear on both halves along Z, so the map rule covers the whole strip.
        Assert.Equal(onGentle, HasGrass(layer, 0f, 0.45f, 0f, 0.5f) && HasGrass(layer, 0f, 0.45f, 0.5f, 1f));
        Assert.Equal(onSteep, HasGrass(layer, 0.55f, 1f));
    }

    [Theory]
    [InlineData(LBTerrainGrass.GrassPatchFadingMode.SmoothPatchFade, 2)]
    [InlineData(LBTerrainGrass.GrassPatchFadingMode.InstantPatchFade, 4)]
    public void PopulateTerrainWithGrass_PatchFading_ThinsTheGrassAtTheEdgeOrNot(LBTerrainGrass.GrassPatchFadingMode fadingMode, int maxAtEdge)
    {
        // heights 0..1 along X; the grass grows to half the height and fades in the last 10% of its range
        TestScene.SetHeightsAlongX(tData, x => x);
        LBTerrainGrass grass = NewGrass(GrassPlacingMode.Height);
        grass.maxPopulatedHeight = 0.5f;
        grass.grassPatchFadingMode = fadingMode;

        int[,] layer = Populate(grass);

        // at heights 0.476..0.498 the range curve is below 0.5
        int max = 0;
        // Cells 487 to 509 span heights about 0.476 to 0.498; smooth fading halves the top density
        // of 4 there, while instant fading leaves it.
        for (int z = 0; z < 1024; z++) { for (int x = 487; x <= 509; x++) { max = Math.Max(max, layer[z, x]); } }
        Assert.Equal(maxAtEdge, max);
        Assert.True(HasGrass(layer, 0.1f, 0.4f));
        Assert.False(HasGrass(layer, 0.51f, 1f));
    }

    [Fact]
    public void PopulateTerrainWithGrass_Noise_OnlyRemovesGrassBelowThePlacementCutoff()
    {
        LBTerrainGrass grass = NewGrass(GrassPlacingMode.ConstantInfluence);
        int[,] withoutNoise = Populate(grass);
        grass.useNoise = true;
        grass.noiseTileSize = 20f;

        int[,] withNoise = Populate(grass);

        // Each cell is either unchanged or emptied, so noise only removes grass and never adds
        // any.
        for (int z = 0; z < 1024; z++) { for (int x = 0; x < 1024; x++) { Assert.True(withNoise[z, x] == withoutNoise[z, x] || withNoise[z, x] == 0); } }
        // At least a tenth of the grass goes, but not all of it.
        Assert.InRange(withNoise.Cast<int>().Sum(), 1, withoutNoise.Cast<int>().Sum() * 9 / 10);
    }

    [Theory]
    [InlineData(FilterType.Texture, FilterMode.AND, true, false)]
    [InlineData(FilterType.Texture, FilterMode.NOT, false, true)]
    [InlineData(FilterType.Area, FilterMode.AND, true, false)]
    [InlineData(FilterType.Area, FilterMode.NOT, false, true)]
    public void PopulateTerrainWithGrass_TextureAndAreaFilters_KeepTheGrassInOrOut(FilterType filterType, FilterMode filterMode, bool onLower, bool onUpper)
    {
        // a ramp (up to 0.98: the top of a range weighs 0) textured Low below half the terrain height; the area is the lower half
        TestScene.SetHeightsAlongX(tData, x => 0.98f * x);
        // The alphamap resolution is set before texturing so the filter tests read a splat map of
        // known size.
        tData.alphamapResolution = 33;
        LBTerrainTexture low = new LBTerrainTexture { texture = new Texture2D(4, 4), maxHeight = 0.5f };
        LBTerrainTexture high = new LBTerrainTexture { texture = new Texture2D(4, 4), minHeight = 0.5f };
        LBLandscapeTerrain.TextureTerrain(tData, new List<LBTerrainTexture> { low, high }, terrain.transform.position, landscape.size, landscape.transform.position);
        LBTerrainGrass grass = NewGrass(GrassPlacingMode.ConstantInfluence);
        // Both the texture and the area rect are filled in every case; filterType decides which
        // one the results follow.
        grass.filterList.Add(new LBFilter { filterType = filterType, filterMode = filterMode, terrainTexture = low, areaRect = new Rect(0f, 0f, 50f, 100f) });

        int[,] layer = Populate(grass);

        Assert.Equal(onLower, HasGrass(layer, 0f, 0.45f));
        Assert.Equal(onUpper, HasGrass(layer, 0.55f, 1f));
    }

    // a texture filter that every cell passes (NOT a texture missing from the terrain) before an AND area over the lower half
    [Fact]
    public void PopulateTerrainWithGrass_AndAreaAfterATextureFilter_KeepsTheGrassInTheArea()
    {
        LBTerrainGrass grass = NewGrass(GrassPlacingMode.ConstantInfluence);
        grass.filterList.Add(new LBFilter { filterType = FilterType.Texture, filterMode = FilterMode.NOT, terrainTexture = new LBTerrainTexture { texture = new Texture2D(4, 4) } });
        grass.filterList.Add(new LBFilter { filterType = FilterType.Area, filterMode = FilterMode.AND, areaRect = new Rect(0f, 0f, 50f, 100f) });

        int[,] layer = Populate(grass);

        // The area filter still narrows placement after a filter that every cell passes.
        Assert.True(HasGrass(layer, 0f, 0.45f));
        Assert.False(HasGrass(layer, 0.55f, 1f));
    }

    [Fact]
    public void PopulateTerrainWithGrass_DisabledAndMaplessGrass_AreLeftOut()
    {
        LBTerrainGrass disabled = NewGrass(GrassPlacingMode.ConstantInfluence);
        disabled.isDisabled = true;
        LBTerrainGrass mapless = NewGrass(GrassPlacingMode.Map);
        LBTerrainGrass grass = NewGrass(GrassPlacingMode.ConstantInfluence);

        // The disabled entry and the Map entry without a map both add no prototype, leaving only
        // the last grass.
        Populate(disabled, mapless, grass);

        Assert.Single(tData.detailPrototypes);
        Assert.Same(grass.texture, tData.detailPrototypes[0].prototypeTexture);
        // Null terrain data gives null.
        Assert.Null(LBLandscapeTerrain.PopulateTerrainWithGrass(null, new List<LBTerrainGrass> { grass }, Vector3.zero, landscape.size, Vector3.zero));
    }
}
