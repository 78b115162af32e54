/*
 * Each test gives PopulateTerrainWithTrees a single LBTerrainTree through Populate, then checks
 * the TreeInstance positions the terrain data holds; these are fractions 0..1 across the terrain,
 * so 0.3 is 300 m in. The terrain sits where the landscape does, so the area rectangles in
 * landscape metres map straight onto these fractions. Each call replaces the terrain's earlier
 * instances, which lets one test populate the same terrain twice and compare. NewTree turns noise
 * off, so placement follows only the placing mode, the density, the proximity and the filters.
 * AnyTreeWithin tests an open band of X, and bounds of -1 and 2 leave a band open at the terrain's
 * edge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using TreePlacingMode = LBTerrainTree.TreePlacingMode;
using TreePlacementSpeed = LBTerrainTree.TreePlacementSpeed;
using FilterMode = LBFilter.FilterMode;
using FilterType = LBFilter.FilterType;

/// <summary>
/// PopulateTerrainWithTrees on a one-terrain landscape of 1000 x 1000 m, 1000 m high
/// </summary>
public class TreeTests
{
    /// <summary>
    /// Rebuilt for every test by the constructor, together with a cleared scene.
    /// </summary>
    private LBLandscape landscape;
    private Terrain terrain;
    private TerrainData tData;

    public TreeTests()
    {
        // Placed away from the origin at (1000, 0, 500), so these checks hold with world,
        // landscape and terrain positions apart; the terrain has TestScene's default 33 x 33
        // heights.
        landscape = TestScene.CreateLandscape("Landscape", new Vector3(1000f, 0f, 500f), 1, 1000f, 1000f);
        terrain = landscape.GetComponentInChildren<Terrain>();
        tData = terrain.terrainData;
    }

    /// <summary>
    /// Each tree gets its own prefab, which the tests find again in the terrain's tree prototypes.
    /// </summary>
    private static LBTerrainTree NewTree(TreePlacingMode treePlacingMode, int maxTreesPerSqrKm, float minProximity = 0f)
    {
        return new LBTerrainTree { prefab = new GameObject("Tree"), treePlacingMode = treePlacingMode, maxTreesPerSqrKm = maxTreesPerSqrKm, minProximity = minProximity, useNoise = false };
    }

    /// <summary>
    /// Unless another terrain is given, the tree is placed on this test's terrain, and the call's
    /// fastest placement is the default.
    /// </summary>
    private TreeInstance[] Populate(LBTerrainTree tree, TreePlacementSpeed speed = TreePlacementSpeed.FastestPlacement, Terrain onTerrain = null)
    {
        onTerrain = onTerrain ?? terrain;
        LBLandscapeTerrain.PopulateTerrainWithTrees(onTerrain.terrainData, new List<LBTerrainTree> { tree }, 1000, onTerrain.transform.position, landscape.size, landscape.transform.position, speed);
        return onTerrain.terrainData.treeInstances;
    }

    /// <summary>
    /// Both bounds are exclusive, on normalised X.
    /// </summary>
    private static bool AnyTreeWithin(TreeInstance[] trees, float minX, float maxX) { return Array.Exists(trees, tree => tree.position.x > minX && tree.position.x < maxX); }

    [Fact]
    public void PopulateTerrainWithTrees_ConstantInfluence_PlacesTheTreesPerSquareKilometre()
    {
        TestScene.SetFlat(tData, 0.3f);
        LBTerrainTree tree = NewTree(TreePlacingMode.ConstantInfluence, 50);

        TreeInstance[] trees = Populate(tree);

        // 50 trees a square kilometre on the 1 km² terrain make exactly 50 trees.
        Assert.Equal(50, trees.Length);
        Assert.Same(tree.prefab, tData.treePrototypes[0].prefab);
        Assert.All(trees, instance =>
        {
            Assert.InRange(instance.position.x, 0f, 1f); Assert.InRange(instance.position.z, 0f, 1f);
            // On flat ground each tree's Y is the normalised height 0.3.
            Assert.Equal(0.3f, instance.position.y, 5);
            Assert.InRange(instance.heightScale, tree.minScale, tree.maxScale);
            // Width equals height here; the scaling test shows them differing once
            // lockWidthToHeight is false.
            Assert.Equal(instance.heightScale, instance.widthScale);
        });
        tree.treePlacingMode = TreePlacingMode.Height;
        tree.minHeight = 0.5f;
        // A minimum height of 0.5 excludes all of the 0.3 ground, and the 50 earlier trees are
        // replaced by none.
        Assert.Empty(Populate(tree));
    }

    [Theory]
    [InlineData(TreePlacingMode.Inclination, 0f, 1f, 40f, 90f, true, false, true)]
    [InlineData(TreePlacingMode.HeightAndInclination, 0f, 0.12f, 40f, 90f, true, false, false)]
    [InlineData(TreePlacingMode.HeightAndInclination, 0.12f, 1f, 40f, 90f, true, false, true)]
    [InlineData(TreePlacingMode.HeightInclinationMap, 0f, 0.12f, 0f, 30f, true, true, false)]
    [InlineData(TreePlacingMode.HeightInclinationMap, 0f, 0.12f, 0f, 30f, false, false, false)]
    public void PopulateTerrainWithTrees_PlacingModes_PickTheGentleOrTheSteepSlope(TreePlacingMode mode, float minHeight, float maxHeight, float minInclination, float maxInclination, bool mapMatches, bool onGentle, bool onSteep)
    {
        // X 0..0.5 rises 100 m over 500 m (11.3 degrees), X 0.5..1 rises 800 m over 500 m (58 degrees); a map of one colour
        TestScene.SetHeightsAlongX(tData, x => x <= 0.5f ? 0.2f * x : 0.1f + 1.6f * (x - 0.5f));
        LBTerrainTree tree = NewTree(mode, 200);
        tree.minHeight = minHeight; tree.maxHeight = maxHeight; tree.minInclination = minInclination; tree.maxInclination = maxInclination;
        tree.map = new Texture2D(4, 4);
        // Color.clear is expected to match the new 4 x 4 map and white not to, which only the
        // HeightInclinationMap cases depend on.
        tree.mapColour = mapMatches ? Color.clear : Color.white;

        TreeInstance[] trees = Populate(tree);

        // The cases: 40..90 degrees finds the steep part; the height range 0..0.12 keeps only the
        // gentle part (heights 0..0.1), and 0.12..1 only the steep part, above 0.1.
        // HeightInclinationMap with 0..30 degrees finds the gentle part only if the map matches.
        Assert.Equal(onGentle, AnyTreeWithin(trees, -1f, 0.45f));
        Assert.Equal(onSteep, AnyTreeWithin(trees, 0.55f, 2f));
        // Tighter bands near the bend at 0.5 check that an excluded part holds no trees right up
        // to it.
        Assert.False(!onGentle && AnyTreeWithin(trees, -1f, 0.46f));
        Assert.False(!onSteep && AnyTreeWithin(trees, 0.52f, 2f));
    }

    [Fact]
    public void PopulateTerrainWithTrees_LandscapeMap_PlacesTreesUnderMatchingPixels()
    {
        // 2 x 2 terrains of 500 m; the map is red where the landscape's X < 0.25 and Z > 0.5
        landscape = TestScene.CreateLandscape("Landscape", Vector3.zero, 2, 500f, 500f);
        // Pixels X 0..1 and Y 4..7 of the 8 x 8 map cover landscape X 0..250 m and Z 500..1000 m,
        // which lie wholly in the terrain at (0, 500): its X below 0.5 and its full Z range.
        Texture2D map = new Texture2D(8, 8);
        for (int y = 4; y < 8; y++) { for (int x = 0; x < 2; x++) { map.SetPixel(x, y, new Color(1f, 0f, 0f, 1f)); } }
        LBTerrainTree tree = NewTree(TreePlacingMode.Map, 400);
        tree.map = map;
        tree.mapColour = new Color(1f, 0f, 0f, 1f);

        foreach (Terrain landscapeTerrain in landscape.GetComponentsInChildren<Terrain>())
        {
            // Every terrain is given the same landscape size and position, so each reads its own
            // part of the map.
            TreeInstance[] trees = Populate(tree, TreePlacementSpeed.FastestPlacement, landscapeTerrain);
            if (landscapeTerrain.transform.position.x == 0f && landscapeTerrain.transform.position.z == 500f)
            {
                Assert.False(AnyTreeWithin(trees, 0.5f, 2f));
                Assert.Contains(trees, instance => instance.position.z < 0.25f);
                Assert.Contains(trees, instance => instance.position.z > 0.75f);
            }
            else { Assert.Empty(trees); }
        }
    }

    [Fact]
    public void PopulateTerrainWithTrees_ScalingModesAndOffset_ScaleAndRaiseEachTree()
    {
        TestScene.SetHeightsAlongX(tData, x => x);
        LBTerrainTree tree = NewTree(TreePlacingMode.Height, 100);
        // The offset of 100 m is 0.1 of the 1000 m terrain height.
        tree.minScale = 0.5f; tree.maxScale = 2f; tree.lockWidthToHeight = false; tree.offsetY = 100f;

        // With width not locked to height, the two scales are drawn apart.
        Assert.Contains(Populate(tree), instance => instance.widthScale != instance.heightScale);
        tree.treeScalingMode = LBTerrainTree.TreeScalingMode.ScaleByTerrainHeight;
        TreeInstance[] scaledTrees = Populate(tree);

        Assert.NotEmpty(scaledTrees);
        Assert.All(scaledTrees, instance =>
        {
            // the ramp's height is x; the offset of 100 m is 0.1 of the terrain height
            Assert.Equal(instance.position.x + 0.1f, instance.position.y, 4);
            // Scaling by terrain height runs from minScale at height 0 to maxScale at height 1:
            // 0.5 + 1.5 x, e.g. 1.25 at x = 0.5, with width following height.
            Assert.Equal(0.5f + 1.5f * instance.position.x, instance.heightScale, 4);
            Assert.Equal(instance.heightScale, instance.widthScale);
        });
    }

    [Fact]
    public void PopulateTerrainWithTrees_MinimumProximity_KeepsEveryPairApart()
    {
        // 60 m is 0.06 of the 1000 m terrain, the distance the pairs are checked against.
        LBTerrainTree tree = NewTree(TreePlacingMode.ConstantInfluence, 400, 60f);

        TreeInstance[] fastestTrees = Populate(tree);
        TreeInstance[] bestTrees = Populate(tree, TreePlacementSpeed.BestPlacement);

        // on flat ground at 0
        foreach (TreeInstance[] trees in new[] { fastestTrees, bestTrees })
        {
            // The ground is flat at 0, so Y adds nothing to the distance.
            for (int i = 0; i < trees.Length; i++) { for (int j = i + 1; j < trees.Length; j++) { Assert.True(Vector3.Distance(trees[i].position, trees[j].position) >= 0.06f); } }
        }
        // Fastest placement keeps at least one tree but fewer than best placement on the same
        // tree.
        Assert.InRange(fastestTrees.Length, 1, bestTrees.Length - 1);
    }

    [Fact]
    public void PopulateTerrainWithTrees_Noise_RemovesTreesBelowThePlacementCutoff()
    {
        LBTerrainTree tree = NewTree(TreePlacingMode.ConstantInfluence, 200);
        tree.useNoise = true;
        // A cutoff of 1 keeps all 200; 0.65 removes some but not all.
        tree.treePlacementCutoff = 1f;
        Assert.Equal(200, Populate(tree).Length);
        tree.treePlacementCutoff = 0.65f;
        Assert.InRange(Populate(tree).Length, 1, 199);
    }

    [Theory]
    [InlineData(FilterMode.AND, null, true, false, false)]
    [InlineData(FilterMode.NOT, null, false, true, true)]
    [InlineData(FilterMode.OR, FilterMode.OR, true, false, true)]
    [InlineData(FilterMode.AND, FilterMode.AND, false, false, false)]
    [InlineData(FilterMode.NOT, FilterMode.NOT, false, true, false)]
    public void PopulateTerrainWithTrees_AreaFilters_KeepTheTreesInTheAllowedAreas(FilterMode firstMode, FilterMode? secondMode, bool inLeft, bool inMiddle, bool inRight)
    {
        // areas relative to the landscape: X 0..300 and X 700..1000
        LBTerrainTree tree = NewTree(TreePlacingMode.ConstantInfluence, 200);
        // Areas X 0..300 and 700..1000 over the full Z. One AND keeps only the left; one NOT keeps
        // the middle and right; OR and OR keep both areas; AND and AND need both at once, so none;
        // NOT and NOT leave only the middle.
        tree.filterList.Add(new LBFilter { filterType = FilterType.Area, filterMode = firstMode, areaRect = new Rect(0f, 0f, 300f, 1000f) });
        if (secondMode.HasValue) { tree.filterList.Add(new LBFilter { filterType = FilterType.Area, filterMode = secondMode.Value, areaRect = new Rect(700f, 0f, 300f, 1000f) }); }

        TreeInstance[] trees = Populate(tree);

        Assert.Equal(inLeft, AnyTreeWithin(trees, -1f, 0.3f));
        Assert.Equal(inMiddle, AnyTreeWithin(trees, 0.3f, 0.7f));
        Assert.Equal(inRight, AnyTreeWithin(trees, 0.7f, 2f));
    }

    // a NOT area, or one of two OR areas, off the terrain (landscape X 1500..1600) still lets the OR area X 0..300 have trees
    [Theory]
    [InlineData(FilterMode.NOT, true)]
    [InlineData(FilterMode.OR, false)]
    public void PopulateTerrainWithTrees_NotOrOrAreaOffTheTerrain_LeavesTheTreesToTheOtherFilters(FilterMode offTerrainMode, bool inRight)
    {
        LBTerrainTree tree = NewTree(TreePlacingMode.ConstantInfluence, 200);
        // The off-terrain NOT excludes nothing here and leaves trees on the right too, while
        // beside the off-terrain OR only the left area gets trees.
        tree.filterList.Add(new LBFilter { filterType = FilterType.Area, filterMode = offTerrainMode, areaRect = new Rect(1500f, 0f, 100f, 100f) });
        tree.filterList.Add(new LBFilter { filterType = FilterType.Area, filterMode = FilterMode.OR, areaRect = new Rect(0f, 0f, 300f, 1000f) });

        TreeInstance[] trees = Populate(tree);

        Assert.True(AnyTreeWithin(trees, -1f, 0.3f));
        Assert.Equal(inRight, AnyTreeWithin(trees, 0.7f, 2f));
    }

    // a texture filter that every place passes (NOT a texture missing from the terrain) before an AND area X 0..300
    [Fact]
    public void PopulateTerrainWithTrees_AndAreaAfterATextureFilter_KeepsTheTreesInTheArea()
    {
        LBTerrainTree tree = NewTree(TreePlacingMode.ConstantInfluence, 200);
        // This texture is never put on the terrain, so the NOT filter passes everywhere and the
        // AND area alone decides.
        tree.filterList.Add(new LBFilter { filterType = FilterType.Texture, filterMode = FilterMode.NOT, terrainTexture = new LBTerrainTexture { texture = new Texture2D(4, 4) } });
        tree.filterList.Add(new LBFilter { filterType = FilterType.Area, filterMode = FilterMode.AND, areaRect = new Rect(0f, 0f, 300f, 1000f) });

        TreeInstance[] trees = Populate(tree);

        Assert.True(AnyTreeWithin(trees, -1f, 0.3f));
        Assert.False(AnyTreeWithin(trees, 0.3f, 2f));
    }

    [Theory]
    [InlineData(FilterMode.AND, true, true, false)]
    [InlineData(FilterMode.NOT, true, false, true)]
    [InlineData(FilterMode.AND, false, false, false)]
    public void PopulateTerrainWithTrees_TextureFilters_KeepTheTreesOnOrOffTheTexture(FilterMode filterMode, bool isTextureOnTerrain, bool onLow, bool onHigh)
    {
        // a ramp (up to 0.98, the top of a range weighs 0) textured Low below half the terrain height and High above
        TestScene.SetHeightsAlongX(tData, x => 0.98f * x);
        // 33 alphamap cells across the ramp, matching its heights, so the textures follow the
        // heights closely.
        tData.alphamapResolution = 33;
        LBTerrainTexture low = new LBTerrainTexture { texture = new Texture2D(4, 4), maxHeight = 0.5f };
        LBTerrainTexture high = new LBTerrainTexture { texture = new Texture2D(4, 4), minHeight = 0.5f };
        // The terrain is textured directly with these two, not through the landscape's list.
        LBLandscapeTerrain.TextureTerrain(tData, new List<LBTerrainTexture> { low, high }, terrain.transform.position, landscape.size, landscape.transform.position);
        LBTerrainTree tree = NewTree(TreePlacingMode.ConstantInfluence, 200);
        // With the texture off the terrain, AND passes nowhere, so no tree is placed.
        tree.filterList.Add(new LBFilter { filterType = FilterType.Texture, filterMode = filterMode, terrainTexture = isTextureOnTerrain ? low : new LBTerrainTexture { texture = new Texture2D(4, 4) } });

        TreeInstance[] trees = Populate(tree);

        Assert.Equal(onLow, AnyTreeWithin(trees, -1f, 0.45f));
        Assert.Equal(onHigh, AnyTreeWithin(trees, 0.55f, 2f));
        // The side without trees stays empty right up to the middle.
        Assert.False(onLow ? AnyTreeWithin(trees, 0.52f, 2f) : AnyTreeWithin(trees, -1f, 0.45f));
    }

    [Fact]
    public void PopulateTerrainWithTrees_DisabledTreesAndAreasOffTheTerrain_PlaceNothing()
    {
        LBTerrainTree disabled = NewTree(TreePlacingMode.ConstantInfluence, 100);
        disabled.isDisabled = true;
        LBTerrainTree offTerrain = NewTree(TreePlacingMode.ConstantInfluence, 100);
        offTerrain.filterList.Add(new LBFilter { filterType = FilterType.Area, areaRect = new Rect(1500f, 0f, 100f, 100f) });

        // Called with the default placement speed.
        LBLandscapeTerrain.PopulateTerrainWithTrees(tData, new List<LBTerrainTree> { disabled, offTerrain }, 1000, terrain.transform.position, landscape.size, landscape.transform.position);

        // The disabled tree adds no prototype; the tree whose only area is off the terrain adds
        // one but places no instances.
        Assert.Single(tData.treePrototypes);
        Assert.Same(offTerrain.prefab, tData.treePrototypes[0].prefab);
        Assert.Empty(tData.treeInstances);
        // Without terrain data the call returns null.
        Assert.Null(LBLandscapeTerrain.PopulateTerrainWithTrees(null, new List<LBTerrainTree> { offTerrain }, 1000, Vector3.zero, landscape.size, Vector3.zero));
    }
}
