using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// PopulateTerrainWithTrees on a one-terrain landscape of 1000 x 1000 m, 1000 m high (unless a test makes another)
/// </summary>
public class TreeTests
{
    private LBLandscape landscape;
    private Terrain terrain;
    private TerrainData tData;

    public TreeTests()
    {
        landscape = TestScene.CreateLandscape("Landscape", new Vector3(1000f, 0f, 500f), 1, 1000f, 1000f);
        terrain = landscape.GetComponentInChildren<Terrain>();
        tData = terrain.terrainData;
    }

    /// <summary>
    /// Sets the heights (0..1) of every terrain of the landscape from their position x (0..1) along the terrain's X axis
    /// </summary>
    private void SetHeights(Func<float, float> heightAtX)
    {
        float[,] heights = new float[33, 33];
        for (int z = 0; z < 33; z++) { for (int x = 0; x < 33; x++) { heights[z, x] = heightAtX(x / 32f); } }
        foreach (Terrain landscapeTerrain in landscape.GetComponentsInChildren<Terrain>()) { landscapeTerrain.terrainData.SetHeights(0, 0, heights); }
    }

    private static LBTerrainTree NewTree(LBTerrainTree.TreePlacingMode treePlacingMode, int maxTreesPerSqrKm, float minProximity = 0f)
    {
        return new LBTerrainTree { prefab = new GameObject("Tree"), treePlacingMode = treePlacingMode, maxTreesPerSqrKm = maxTreesPerSqrKm, minProximity = minProximity, useNoise = false };
    }

    private TreeInstance[] Populate(LBTerrainTree tree, LBTerrainTree.TreePlacementSpeed speed = LBTerrainTree.TreePlacementSpeed.FastestPlacement, Terrain onTerrain = null)
    {
        onTerrain = onTerrain ?? terrain;
        LBLandscapeTerrain.PopulateTerrainWithTrees(onTerrain.terrainData, new List<LBTerrainTree> { tree }, 1000, onTerrain.transform.position, landscape.size, landscape.transform.position, speed);
        return onTerrain.terrainData.treeInstances;
    }

    [Fact]
    public void PopulateTerrainWithTrees_ConstantInfluence_PlacesTheTreesPerSquareKilometreInsideTheTerrain()
    {
        TestScene.SetFlat(tData, 0.3f);
        LBTerrainTree tree = NewTree(LBTerrainTree.TreePlacingMode.ConstantInfluence, 50);

        TreeInstance[] trees = Populate(tree);

        Assert.Equal(50, trees.Length);
        Assert.Same(tree.prefab, tData.treePrototypes[0].prefab);
        Assert.All(trees, treeInstance =>
        {
            Assert.InRange(treeInstance.position.x, 0f, 1f); Assert.InRange(treeInstance.position.z, 0f, 1f);
            Assert.Equal(0.3f, treeInstance.position.y, 5);
            Assert.Equal(0, treeInstance.prototypeIndex);
            Assert.InRange(treeInstance.heightScale, tree.minScale, tree.maxScale);
            Assert.Equal(treeInstance.heightScale, treeInstance.widthScale);
        });
        tree.treePlacingMode = LBTerrainTree.TreePlacingMode.Height;
        tree.minHeight = 0.5f;
        Assert.Empty(Populate(tree));
    }

    [Theory]
    [InlineData(LBTerrainTree.TreePlacingMode.Height, 0f, 0.12f, 0f, 90f, true, true, false)]
    [InlineData(LBTerrainTree.TreePlacingMode.Inclination, 0f, 1f, 40f, 90f, true, false, true)]
    [InlineData(LBTerrainTree.TreePlacingMode.HeightAndInclination, 0f, 0.12f, 40f, 90f, true, false, false)]
    [InlineData(LBTerrainTree.TreePlacingMode.HeightAndInclination, 0.12f, 1f, 40f, 90f, true, false, true)]
    [InlineData(LBTerrainTree.TreePlacingMode.Map, 0f, 1f, 0f, 90f, true, true, true)]
    [InlineData(LBTerrainTree.TreePlacingMode.Map, 0f, 1f, 0f, 90f, false, false, false)]
    [InlineData(LBTerrainTree.TreePlacingMode.HeightInclinationMap, 0f, 0.12f, 0f, 30f, true, true, false)]
    [InlineData(LBTerrainTree.TreePlacingMode.HeightInclinationMap, 0f, 0.12f, 0f, 30f, false, false, false)]
    public void PopulateTerrainWithTrees_PlacingModes_PutTheTreesOnTheGentleOrTheSteepSlope(LBTerrainTree.TreePlacingMode mode, float minHeight, float maxHeight, float minInclination, float maxInclination, bool mapMatches, bool onGentle, bool onSteep)
    {
        // X 0..0.5 rises 100 m over 500 m (11.3 degrees), X 0.5..1 rises 800 m over 500 m (58 degrees); a map of one colour
        SetHeights(x => x <= 0.5f ? 0.2f * x : 0.1f + 1.6f * (x - 0.5f));
        LBTerrainTree tree = NewTree(mode, 200);
        tree.minHeight = minHeight; tree.maxHeight = maxHeight; tree.minInclination = minInclination; tree.maxInclination = maxInclination;
        tree.map = new Texture2D(4, 4);
        tree.mapColour = mapMatches ? Color.clear : Color.white;

        TreeInstance[] trees = Populate(tree);

        Assert.Equal(onGentle, Array.Exists(trees, treeInstance => treeInstance.position.x < 0.45f));
        Assert.Equal(onSteep, Array.Exists(trees, treeInstance => treeInstance.position.x > 0.55f));
        if (!onGentle) { Assert.All(trees, treeInstance => Assert.True(treeInstance.position.x > 0.46f)); }
        if (!onSteep) { Assert.All(trees, treeInstance => Assert.True(treeInstance.position.x < 0.52f)); }
    }

    [Fact]
    public void PopulateTerrainWithTrees_MapOfTheLandscape_PlacesTreesOnlyUnderTheMatchingPixels()
    {
        // 2 x 2 terrains of 500 m; the map is red where the landscape's X < 0.25 and Z > 0.5
        landscape = TestScene.CreateLandscape("Landscape", Vector3.zero, 2, 500f, 500f);
        Texture2D map = new Texture2D(8, 8);
        for (int y = 4; y < 8; y++) { for (int x = 0; x < 2; x++) { map.SetPixel(x, y, new Color(1f, 0f, 0f, 1f)); } }
        LBTerrainTree tree = NewTree(LBTerrainTree.TreePlacingMode.Map, 400);
        tree.map = map;
        tree.mapColour = new Color(1f, 0f, 0f, 1f);

        foreach (Terrain landscapeTerrain in landscape.GetComponentsInChildren<Terrain>())
        {
            TreeInstance[] trees = Populate(tree, LBTerrainTree.TreePlacementSpeed.FastestPlacement, landscapeTerrain);
            if (landscapeTerrain.transform.position.x == 0f && landscapeTerrain.transform.position.z == 500f)
            {
                Assert.All(trees, treeInstance => Assert.True(treeInstance.position.x < 0.5f));
                Assert.Contains(trees, treeInstance => treeInstance.position.z < 0.25f);
                Assert.Contains(trees, treeInstance => treeInstance.position.z > 0.75f);
            }
            else { Assert.Empty(trees); }
        }
    }

    [Fact]
    public void PopulateTerrainWithTrees_ScalingModesAndOffset_ScaleAndRaiseEachTree()
    {
        SetHeights(x => x);
        LBTerrainTree tree = NewTree(LBTerrainTree.TreePlacingMode.Height, 100);
        tree.minScale = 0.5f; tree.maxScale = 2f; tree.lockWidthToHeight = false; tree.offsetY = 100f;

        TreeInstance[] constantTrees = Populate(tree);
        tree.treeScalingMode = LBTerrainTree.TreeScalingMode.ScaleByTerrainHeight;
        TreeInstance[] scaledTrees = Populate(tree);

        Assert.All(constantTrees, treeInstance => { Assert.InRange(treeInstance.heightScale, 0.5f, 2f); Assert.InRange(treeInstance.widthScale, 0.5f, 2f); });
        Assert.Contains(constantTrees, treeInstance => treeInstance.widthScale != treeInstance.heightScale);
        Assert.NotEmpty(scaledTrees);
        Assert.All(scaledTrees, treeInstance =>
        {
            // the ramp's height is x; the offset of 100 m is 0.1 of the terrain height
            Assert.Equal(treeInstance.position.x + 0.1f, treeInstance.position.y, 4);
            Assert.Equal(0.5f + 1.5f * treeInstance.position.x, treeInstance.heightScale, 4);
            Assert.Equal(treeInstance.heightScale, treeInstance.widthScale);
        });
    }

    [Fact]
    public void PopulateTerrainWithTrees_MinimumProximity_KeepsEveryPairApartAndBestPlacementFillsMore()
    {
        LBTerrainTree tree = NewTree(LBTerrainTree.TreePlacingMode.ConstantInfluence, 400, 60f);

        TreeInstance[] fastestTrees = Populate(tree);
        TreeInstance[] bestTrees = Populate(tree, LBTerrainTree.TreePlacementSpeed.BestPlacement);

        foreach (TreeInstance[] trees in new[] { fastestTrees, bestTrees })
        {
            for (int i = 0; i < trees.Length; i++)
            {
                for (int j = i + 1; j < trees.Length; j++)
                {
                    Vector3 d = (trees[i].position - trees[j].position) * 1000f;
                    Assert.True(d.x * d.x + d.z * d.z >= 60f * 60f);
                }
            }
        }
        Assert.InRange(fastestTrees.Length, 1, bestTrees.Length - 1);
        Assert.InRange(bestTrees.Length, 1, 400);
    }

    [Fact]
    public void PopulateTerrainWithTrees_Noise_RemovesTreesBelowThePlacementCutoff()
    {
        LBTerrainTree tree = NewTree(LBTerrainTree.TreePlacingMode.ConstantInfluence, 200);
        tree.useNoise = true;
        tree.treePlacementCutoff = 1f;
        Assert.Equal(200, Populate(tree).Length);
        tree.treePlacementCutoff = 0.65f;
        Assert.InRange(Populate(tree).Length, 1, 199);
    }

    [Theory]
    [InlineData(LBFilter.FilterMode.AND, null, true, false, false)]
    [InlineData(LBFilter.FilterMode.NOT, null, false, true, true)]
    [InlineData(LBFilter.FilterMode.OR, LBFilter.FilterMode.OR, true, false, true)]
    [InlineData(LBFilter.FilterMode.AND, LBFilter.FilterMode.AND, false, false, false)]
    [InlineData(LBFilter.FilterMode.NOT, LBFilter.FilterMode.NOT, false, true, false)]
    public void PopulateTerrainWithTrees_AreaFilters_KeepTheTreesInTheAllowedAreas(LBFilter.FilterMode firstMode, LBFilter.FilterMode? secondMode, bool inLeft, bool inMiddle, bool inRight)
    {
        // areas relative to the landscape: X 0..300 and X 700..1000
        LBTerrainTree tree = NewTree(LBTerrainTree.TreePlacingMode.ConstantInfluence, 200);
        tree.filterList.Add(new LBFilter { filterType = LBFilter.FilterType.Area, filterMode = firstMode, areaRect = new Rect(0f, 0f, 300f, 1000f) });
        if (secondMode.HasValue) { tree.filterList.Add(new LBFilter { filterType = LBFilter.FilterType.Area, filterMode = secondMode.Value, areaRect = new Rect(700f, 0f, 300f, 1000f) }); }

        TreeInstance[] trees = Populate(tree);

        Assert.Equal(inLeft, Array.Exists(trees, treeInstance => treeInstance.position.x < 0.3f));
        Assert.Equal(inMiddle, Array.Exists(trees, treeInstance => treeInstance.position.x > 0.3f && treeInstance.position.x < 0.7f));
        Assert.Equal(inRight, Array.Exists(trees, treeInstance => treeInstance.position.x > 0.7f));
    }

    [Theory]
    [InlineData(LBFilter.FilterMode.AND, true, true, false)]
    [InlineData(LBFilter.FilterMode.NOT, true, false, true)]
    [InlineData(LBFilter.FilterMode.AND, false, false, false)]
    public void PopulateTerrainWithTrees_TextureFilters_KeepTheTreesOnOrOffTheTexture(LBFilter.FilterMode filterMode, bool isTextureOnTerrain, bool onLow, bool onHigh)
    {
        // a ramp (up to 0.98, the top of a range weighs 0) textured Low below half the terrain height and High above
        SetHeights(x => 0.98f * x);
        tData.alphamapResolution = 33;
        LBTerrainTexture low = new LBTerrainTexture { texture = new Texture2D(4, 4), maxHeight = 0.5f };
        LBTerrainTexture high = new LBTerrainTexture { texture = new Texture2D(4, 4), minHeight = 0.5f };
        LBLandscapeTerrain.TextureTerrain(tData, new List<LBTerrainTexture> { low, high }, terrain.transform.position, landscape.size, landscape.transform.position);
        LBTerrainTree tree = NewTree(LBTerrainTree.TreePlacingMode.ConstantInfluence, 200);
        tree.filterList.Add(new LBFilter { filterType = LBFilter.FilterType.Texture, filterMode = filterMode, terrainTexture = isTextureOnTerrain ? low : new LBTerrainTexture { texture = new Texture2D(4, 4) } });

        TreeInstance[] trees = Populate(tree);

        Assert.Equal(onLow, Array.Exists(trees, treeInstance => treeInstance.position.x < 0.45f));
        Assert.Equal(onHigh, Array.Exists(trees, treeInstance => treeInstance.position.x > 0.55f));
        Assert.All(trees, treeInstance => Assert.True(onLow ? treeInstance.position.x < 0.52f : treeInstance.position.x > 0.45f));
    }

    [Fact]
    public void PopulateTerrainWithTrees_DisabledTreesAreasOffTheTerrainAndMissingTerrainData_PlaceNothing()
    {
        LBTerrainTree disabled = NewTree(LBTerrainTree.TreePlacingMode.ConstantInfluence, 100);
        disabled.isDisabled = true;
        LBTerrainTree offTerrain = NewTree(LBTerrainTree.TreePlacingMode.ConstantInfluence, 100);
        offTerrain.filterList.Add(new LBFilter { filterType = LBFilter.FilterType.Area, areaRect = new Rect(1500f, 0f, 100f, 100f) });

        LBLandscapeTerrain.PopulateTerrainWithTrees(tData, new List<LBTerrainTree> { disabled, offTerrain }, 1000, terrain.transform.position, landscape.size, landscape.transform.position);

        Assert.Single(tData.treePrototypes);
        Assert.Same(offTerrain.prefab, tData.treePrototypes[0].prefab);
        Assert.Empty(tData.treeInstances);
        Assert.Null(LBLandscapeTerrain.PopulateTerrainWithTrees(null, new List<LBTerrainTree> { offTerrain }, 1000, Vector3.zero, landscape.size, Vector3.zero));
    }
}
