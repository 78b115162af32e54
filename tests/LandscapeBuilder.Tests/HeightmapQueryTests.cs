/*
 * Builds landscapes through TestScene and fills their terrains with flat or ramped heights. It
 * then checks LBLandscapeTerrain's height, slope, height-range, normalise, resampling,
 * terrain-lookup and prefab-removal results against values worked out from the 100 m, 33x33 grid.
 * Flat and Ramp are the shared height builders. Each test builds its own landscape, so no state
 * passes between tests. The GetTerrainData test depends on call order: a height job has to run
 * before the lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Height queries and edits, heightmap resolution, terrain lookup and prefab removal, on a landscape of 2x2 terrains
/// of 33x33 heights, 100 m wide and high (in hierarchy order x0z0, x0z1, x1z0, x1z1)
/// </summary>
public class HeightmapQueryTests
{
    /// <summary>
    /// Gives terrain i the uniform normalised height heights[i], in the order
    /// GetComponentsInChildren returns the terrains; heights needs at least one entry per terrain
    /// or the indexing throws. The terrains are returned so a test can overwrite or read back
    /// single heightmaps.
    /// </summary>
    static Terrain[] Flat(LBLandscape landscape, params float[] heights)
    {
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
        for (int i = 0; i < terrains.Length; i++) { TestScene.SetFlat(terrains[i].terrainData, heights[i]); }
        return terrains;
    }

    // Heights start + perColumn x column + perRow x row
    static float[,] Ramp(float start, float perColumn, float perRow)
    {
        float[,] heights = new float[33, 33];
        // Indexed [row, column] = [z, x], the layout TerrainData.SetHeights takes, so perColumn
        // grows along world X and perRow along Z; with perColumn 1/32, column 32 reaches start +
        // 1, the full terrain height.
        for (int z = 0; z < 33; z++) { for (int x = 0; x < 33; x++) { heights[z, x] = start + perColumn * x + perRow * z; } }
        return heights;
    }

    [Fact]
    public void GetHeight_GivesTheHeightOfTheTerrainUnderThePointAndZeroOutside()
    {
        // With 100 m terrains, (50, 50) is the centre of x0z0, (50, 150) of x0z1 and (150, 50) of
        // x1z0, so each point reads back that terrain's own flat value.
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Flat(landscape, 0.1f, 0.2f, 0.3f, 0.4f);
        Assert.Equal(0.1f, LBLandscapeTerrain.GetHeight(landscape, new Vector2(50f, 50f)), 1e-4f);
        Assert.Equal(0.2f, LBLandscapeTerrain.GetHeight(landscape, new Vector2(50f, 150f)), 1e-4f);
        Assert.Equal(0.3f, LBLandscapeTerrain.GetHeight(landscape, new Vector2(150f, 50f)), 1e-4f);
        // Passing false gives metres rather than the normalised value: 0.4 x 100 m = 40 m.
        Assert.Equal(40f, LBLandscapeTerrain.GetHeight(landscape, new Vector2(150f, 150f), false), 1e-3f);
        // (300, 50) lies past the 200 m wide landscape; both that and a null landscape give 0.
        Assert.Equal(0f, LBLandscapeTerrain.GetHeight(landscape, new Vector2(300f, 50f)));
        Assert.Equal(0f, LBLandscapeTerrain.GetHeight(null, new Vector2(50f, 50f)));
    }

    // World (50, 25) is heightmap point (16, 8) of terrain x0z0; the seam x = 100 is column 32 of x0z0 and column 0 of x1z0
    [Fact]
    public void SetHeight_WritesOnlyWhereThePointMapsToTheHeightmapPoint()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = Flat(landscape, 0.1f, 0.1f, 0.1f, 0.1f);
        // Column 16 and row 8 match the point (50 / 100 x 32 = 16, 25 / 100 x 32 = 8), so 0.7
        // lands at heights00[8, 16], row first.
        LBLandscapeTerrain.SetHeight(landscape, new Vector2(50f, 25f), 16, 8, 0.7f);
        // Swapped indices 8, 16 don't match the point, so [16, 8] keeps 0.1.
        LBLandscapeTerrain.SetHeight(landscape, new Vector2(50f, 25f), 8, 16, 0.9f);
        // This matches the point (50, 50), but [16, 16] is expected to stay 0.1 with the value
        // 1.5, which is above the normalised 0..1 range.
        LBLandscapeTerrain.SetHeight(landscape, new Vector2(50f, 50f), 16, 16, 1.5f);
        // Column 0 at x = 100 belongs to x1z0 and not to x0z0, so the write goes to terrains[2],
        // row 16, column 0, and x0z0's seam column 32 keeps 0.1.
        LBLandscapeTerrain.SetHeight(landscape, new Vector2(100f, 50f), 0, 16, 0.6f);
        LBLandscapeTerrain.SetHeight(null, new Vector2(50f, 50f), 16, 16, 0.5f);
        float[,] heights00 = terrains[0].terrainData.GetHeights(0, 0, 33, 33);
        Assert.Equal(0.7f, heights00[8, 16]);
        Assert.Equal(0.1f, heights00[16, 8], 1e-4f);
        Assert.Equal(0.1f, heights00[16, 16], 1e-4f);
        Assert.Equal(0.1f, heights00[16, 32], 1e-4f);
        Assert.Equal(0.6f, terrains[2].terrainData.GetHeights(0, 16, 1, 1)[0, 0]);
    }

    // Terrain x0z0 rises 100 m over its 100 m along X: 45 degrees
    [Fact]
    public void GetSlope_GivesTheSteepnessUnderThePointAndZeroOutside()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = Flat(landscape, 0.5f, 0.5f, 0.5f, 0.5f);
        // A rise of 1/32 per column goes from 0 to 1 in 32 steps, which is 100 m of height over
        // 100 m of width, a 45 degree slope under (50, 50); x1z0 stays flat at 0.5, so its slope
        // is 0.
        terrains[0].terrainData.SetHeights(0, 0, Ramp(0f, 1f / 32f, 0f));
        Assert.Equal(45f, LBLandscapeTerrain.GetSlope(landscape, new Vector2(50f, 50f)), 1e-2f);
        Assert.Equal(0f, LBLandscapeTerrain.GetSlope(landscape, new Vector2(150f, 50f)), 1e-2f);
        // Both a point outside the landscape and a null landscape give 0 rather than an error.
        Assert.Equal(0f, LBLandscapeTerrain.GetSlope(landscape, new Vector2(300f, 50f)));
        Assert.Equal(0f, LBLandscapeTerrain.GetSlope(null, new Vector2(50f, 50f)));
    }

    [Fact]
    public void GetTerrainHeightRange_GivesTheLowestAndHighestHeight()
    {
        TerrainData tData = TestScene.CreateLandscape("L", Vector3.zero, 1).GetComponentInChildren<Terrain>().terrainData;
        // Along X the heights rise linearly from 0.2 at column 0 to 0.2 + 0.4 = 0.6 at column 32,
        // which gives the expected minimum and maximum.
        tData.SetHeights(0, 0, Ramp(0.2f, 0.4f / 32f, 0f));
        Vector2 normalised = LBLandscapeTerrain.GetTerrainHeightRange(tData, true);
        // With false the range is scaled by the 100 m terrain height: 0.2 becomes 20 m and 0.6
        // becomes 60 m.
        Vector2 metres = LBLandscapeTerrain.GetTerrainHeightRange(tData, false);
        Assert.Equal(0.2f, normalised.x, 1e-4f);
        Assert.Equal(0.6f, normalised.y, 1e-4f);
        Assert.Equal(20f, metres.x, 1e-3f);
        Assert.Equal(60f, metres.y, 1e-3f);
        // The test expects positive infinity for the low end when the TerrainData is null.
        Assert.Equal(float.PositiveInfinity, LBLandscapeTerrain.GetTerrainHeightRange(null, true).x);
    }

    /// <summary>
    /// 5 in 0..10 gives 0.5; 15 gives 1.5, so the result isn't clamped; an empty range (10, 10) or
    /// a reversed one (10, 0) gives 0.
    /// </summary>
    [Theory]
    [InlineData(5f, 0f, 10f, 0.5f)]
    [InlineData(15f, 0f, 10f, 1.5f)]
    [InlineData(5f, 10f, 10f, 0f)]
    [InlineData(5f, 10f, 0f, 0f)]
    public void Normalise_GivesThePlaceOfXFromAToB(float x, float a, float b, float expected)
    {
        Assert.Equal(expected, LBLandscapeTerrain.Normalise(x, a, b), 1e-6f);
    }

    // Heights 0.5 x (column / 32) + 0.25 x (row / 32) resampled to 17x17 keep their shape: 0.5 x (column / 16) + 0.25 x (row / 16)
    [Fact]
    public void AdjustHeightmapResolution_ResamplesTheHeightsAndKeepsTheSize()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 1);
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
        TerrainData tData = terrains[0].terrainData;
        // Heights rise 0.5 over X and 0.25 over Z; each of the 17 new samples spans two old
        // columns, so point (x, z) is expected to be 0.5x/16 + 0.25z/16, e.g. 0.75 at (16, 16).
        tData.SetHeights(0, 0, Ramp(0f, 0.5f / 32f, 0.25f / 32f));
        // The same TerrainData object comes back, changed in place.
        Assert.Same(tData, LBLandscapeTerrain.AdjustHeightmapResolution(tData, 17));
        LBLandscapeTerrain.ApplyDelayedHeightmapLOD(terrains);
        // A null terrain array must be accepted without throwing.
        LBLandscapeTerrain.ApplyDelayedHeightmapLOD(null);
        Assert.Equal(17, tData.heightmapResolution);
        // The resolution change must leave the 100 m size unchanged.
        Assert.Equal(new Vector3(100f, 100f, 100f), tData.size);
        float[,] resampled = tData.GetHeights(0, 0, 17, 17);
        for (int z = 0; z < 17; z++) { for (int x = 0; x < 17; x++) { Assert.Equal(0.5f * x / 16f + 0.25f * z / 16f, resampled[z, x], 1e-4f); } }
        Assert.Null(LBLandscapeTerrain.AdjustHeightmapResolution(null, 17));
    }

    // The point (100, 50) lies on the seam: heightmap point (32, 16) of terrain x0z0 and (0, 16) of x1z0.
    // GetTerrainData maps with the heightmap resolution of the last height job (here GetTerrainHeightRange).
    [Fact]
    public void GetTerrainData_FindsTheTerrainWhereThePointIsTheHeightmapPoint()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
        LBLandscapeTerrain.GetTerrainHeightRange(terrains[0].terrainData, true);
        Vector3 point = new Vector3(100f, 0f, 50f);
        Assert.Same(terrains[0].terrainData, LBLandscapeTerrain.GetTerrainData(landscape, point, 32, 16));
        Assert.Same(terrains[2].terrainData, LBLandscapeTerrain.GetTerrainData(landscape, point, 0, 16));
        // (16, 16) corresponds to the point (50, 50) of a terrain and not to (100, 50), so no
        // terrain matches.
        Assert.Null(LBLandscapeTerrain.GetTerrainData(landscape, point, 16, 16));
        Assert.Null(LBLandscapeTerrain.GetTerrainData(landscape, new Vector3(300f, 0f, 50f), 0, 16));
        Assert.Null(LBLandscapeTerrain.GetTerrainData(null, point, 32, 16, true));
    }

    [Fact]
    public void RemoveExistingPrefabs_RemovesThePrefabContainersOfPopulateTerrainWithMeshes()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 1);
        Terrain terrain = landscape.GetComponentInChildren<Terrain>();
        LBLandscapeMesh rocks = new LBLandscapeMesh();
        rocks.usePrefab = true;
        rocks.prefab = new GameObject("Rock");
        rocks.meshPlacingMode = LBLandscapeMesh.MeshPlacingMode.ConstantInfluence;
        rocks.maxMeshes = 500;
        // A constant-influence prefab type is used, so the populate step makes the container that
        // RemoveExistingPrefabs is meant to clear.
        LBLandscapeTerrain.PopulateTerrainWithMeshes(landscape, terrain.terrainData, terrain.transform, landscape.transform, new List<LBLandscapeMesh> { rocks }, Vector3.zero, landscape.size, Vector3.zero, false, terrain.name);
        LBPrefabItem[] containers = landscape.GetComponentsInChildren<LBPrefabItem>();
        Assert.Single(containers);
        // The [1..] slice drops the container's own Transform, which GetComponentsInChildren lists
        // first, so only clones are counted.
        Assert.NotEmpty(containers[0].GetComponentsInChildren<Transform>(true)[1..]);

        LBLandscapeTerrain.RemoveExistingPrefabs(null, true);
        // The null call must do nothing. The real call must remove the container but keep the
        // terrain and the source Rock object, which sits at the scene root.
        LBLandscapeTerrain.RemoveExistingPrefabs(landscape, true);
        Assert.Empty(landscape.GetComponentsInChildren<LBPrefabItem>(true));
        Assert.NotNull(landscape.GetComponentInChildren<Terrain>());
        Assert.NotNull(GameObject.Find("Rock"));
    }
}
