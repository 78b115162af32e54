using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Where terrains meet: SmoothHeight and the terrain edge fixes within a landscape, and stitching two landscapes,
/// on terrains of 33x33 heights, 100 m wide and high (2x2 in hierarchy order x0z0, x0z1, x1z0, x1z1)
/// </summary>
public class HeightmapEdgeTests
{
    // Gives each terrain a flat height from a Perlin job with a constant curve, as the editor generates heights before fixing edges
    static Terrain[] Generate(LBLandscape landscape, params float[] heights)
    {
        // The terrains come in hierarchy order, so heights[i] pairs with x0z0, x0z1, x1z0 and x1z1
        // in turn.
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
        for (int i = 0; i < terrains.Length; i++)
        {
            List<AnimationCurve> curve = new List<AnimationCurve> { AnimationCurve.Linear(0f, heights[i], 1f, heights[i]) };
            // A flat curve gives every point heights[i], whatever the noise.
            LBLandscapeTerrain.PerlinNoiseHeightmap(terrains[i].terrainData, terrains[i].transform.position, 1, 100f, Vector2.zero, 2f, 0.5f, 0f, 1, curve, null, 1f);
        }
        return terrains;
    }

    /// <summary>
    /// 33 points over 100 m puts one every 3.125 m.
    /// </summary>
    static float[,] Heights(Terrain terrain) { return terrain.terrainData.GetHeights(0, 0, 33, 33); }

    // Terrain x0z0 (index 0) or x1z1 (index 3) made rough, the others at 0.3, smoothed within a wide rectangle centred on the
    // landscape's centre, so that edge blending keeps every smoothed height: its edge heights are written to its neighbours
    [Theory]
    [InlineData(0)]
    [InlineData(3)]
    public void SmoothHeight_OnATerrainsEdges_WritesTheNeighboursEdgeAtTheSameColumnAndRow(int index)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = Generate(landscape, 0.3f, 0.3f, 0.3f, 0.3f);
        float[,] rough = new float[33, 33];
        // Values are 0.1 + 0.08 × (0..9), so 0.1 to 0.82, differing between neighbouring points.
        for (int z = 0; z < 33; z++) { for (int x = 0; x < 33; x++) { rough[z, x] = 0.1f + 0.08f * ((x * 7 + z * 13) % 10); } }
        terrains[index].terrainData.SetHeights(0, 0, rough);
        // The rectangle spans -300..500 on both axes and so covers the whole 200 m landscape.
        LBLandscapeTerrain.SmoothHeight(landscape, terrains[index].terrainData, terrains[index].transform.position, new Rect(-300f, -300f, 800f, 800f), 0.1f, LBLandscapeTerrain.SmoothingAlgorithm.UnweightedSlidingAverage, true);
        // x0z0's right and top neighbours are x1z0 and x0z1; x1z1's left and bottom neighbours are x0z1 and x1z0
        float[,] smoothed = Heights(terrains[index]), besideX = Heights(terrains[index == 0 ? 2 : 1]), besideZ = Heights(terrains[index == 0 ? 1 : 2]);
        // Column or row 32 is x0z0's right and top edge; 0 is x1z1's left and bottom edge.
        int edge = index == 0 ? 32 : 0;
        // Smoothing reached the interior, not just the edges.
        Assert.NotEqual(rough[10, 10], smoothed[10, 10]);
        for (int i = 0; i < 33; i++)
        {
            // The neighbour's matching point lies on its opposite edge, 32 - edge, at the same row
            // or column.
            Assert.Equal(smoothed[i, edge], besideX[i, 32 - edge]);
            Assert.Equal(smoothed[edge, i], besideZ[32 - edge, i]);
        }
        // Only the neighbour's edge is written; its interior keeps 0.3.
        Assert.Equal(0.3f, besideX[16, 16], 1e-4f);
    }

    // Terrains x0z0 and x0z1 at 0.2, x1z0 and x1z1 at 0.8; only the point (x, 50) is smoothed, averaging 3x3 heights:
    // on the seam x = 100 three of them lie on the neighbour (6 x 0.2 + 3 x 0.8) / 9; at x = 0 the three outside every terrain are left out
    [Theory]
    [InlineData(100f, 0.4f)]
    [InlineData(0f, 0.2f)]
    public void SmoothHeight_AtAnEdge_AveragesTheNeighboursHeightsAndLeavesOutThoseOutside(float x, float expected)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = Generate(landscape, 0.2f, 0.2f, 0.8f, 0.8f);
        // A 2 m square around (x, 50) holds one height point: column x / 3.125, row 50 / 3.125 =
        // 16.
        LBLandscapeTerrain.SmoothHeight(landscape, terrains[0].terrainData, Vector3.zero, new Rect(x - 1f, 49f, 2f, 2f), 0.1f, LBLandscapeTerrain.SmoothingAlgorithm.UnweightedSlidingAverage, false);
        Assert.Equal(expected, Heights(terrains[0])[16, Mathf.RoundToInt(x / 3.125f)], 1e-4f);
    }

    // Terrains at 0.1, 0.2, 0.3, 0.4: each terrain's left and bottom neighbours take its edge heights at the last four points of the seam
    [Fact]
    public void FixTerrainEdges_MakesTheSeamsMeetAtTheirCorners()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = Generate(landscape, 0.1f, 0.2f, 0.3f, 0.4f);
        LBLandscapeTerrain.FixTerrainEdges(landscape, terrains);
        float[,] h00 = Heights(terrains[0]), h01 = Heights(terrains[1]), h10 = Heights(terrains[2]);
        for (int i = 29; i < 33; i++)
        {
            // Rows 29..32 of x0z0's right edge take x1z0's 0.3, including the corner [32, 32].
            Assert.Equal(0.3f, h00[i, 32], 1e-4f);
            Assert.Equal(0.4f, h01[i, 32], 1e-4f);
            Assert.Equal(0.4f, h10[32, i], 1e-4f);
        }
        // The top edge just short of that corner takes x0z1's 0.2 instead.
        Assert.Equal(0.2f, h00[32, 30], 1e-4f);
        // Away from the corner the seams keep their own heights: 0.1 on x0z0 and 0.3 on x1z0.
        Assert.Equal(0.1f, h00[10, 32], 1e-4f);
        Assert.Equal(0.1f, h00[32, 10], 1e-4f);
        Assert.Equal(0.3f, h10[10, 0], 1e-4f);
    }

    // Terrain x0z0 at 0.3, the others at 0.6: the neighbour's edge takes 0.6, blending back to 0.3 over three points
    [Theory]
    [InlineData("LEFT", 2)]
    [InlineData("BOTTOM", 1)]
    public void SmoothTerrainEdge_BlendsTheNeighboursEdgeIntoTheTerrainsEdgeHeight(string edge, int terrainIndex)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = Generate(landscape, 0.3f, 0.6f, 0.6f, 0.6f);
        Vector3 position = terrains[terrainIndex].transform.position;
        // The rectangle covers the whole terrain. Index 2 (x1z0) has x0z0 on its left, and index 1
        // (x0z1) has it below.
        LBLandscapeTerrain.SmoothTerrainEdge(landscape, terrains[terrainIndex].terrainData, 100f, edge, position, Rect.MinMaxRect(position.x, position.z, position.x + 100f, position.z + 100f), 1f, LBLandscapeTerrain.SmoothingAlgorithm.UnweightedSlidingAverage, false, 1);
        float[,] neighbour = Heights(terrains[0]);
        float[] expected = { 0.3f, 0.4f, 0.5f, 0.6f };
        for (int i = 0; i < 33; i++)
        {
            // Columns or rows 29..32 of x0z0 run from 0.3 to 0.6: the edge point matches the
            // terrain's 0.6, and each step inward drops by 0.1.
            for (int k = 0; k < 4; k++) { Assert.Equal(expected[k], edge == "LEFT" ? neighbour[i, 29 + k] : neighbour[29 + k, i], 1e-4f); }
        }
        // The terrain being smoothed keeps its own height.
        Assert.Equal(0.6f, Heights(terrains[terrainIndex])[16, 16], 1e-4f);
    }

    [Fact]
    public void GetLandscapeWorldBounds_CoversAllTheTerrains()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", new Vector3(-100f, 0f, 50f), 2);
        Rect bounds = LBLandscapeTerrain.GetLandscapeWorldBounds(landscape.GetComponentsInChildren<Terrain>());
        // Rect.ToString rounds to two decimals, so the bounds are compared at that precision.
        Assert.Equal(new Rect(-100f, 50f, 200f, 200f).ToString(), bounds.ToString());
    }

    // A one-terrain landscape at 0.2 and one at 0.6 beside it on the side (dx, dz); weight 0.25 puts the seam at 0.3
    [Theory]
    [InlineData(1, 0)]
    [InlineData(-1, 0)]
    [InlineData(0, 1)]
    [InlineData(0, -1)]
    public void StitchLandscapes_SideBySide_SeamMeetsAtTheWeightedHeightAndNeighboursAreSet(int dx, int dz)
    {
        LBLandscape landscape1 = TestScene.CreateLandscape("L1", Vector3.zero, 1);
        // clear: false keeps the first landscape in the scene.
        LBLandscape landscape2 = TestScene.CreateLandscape("L2", new Vector3(100f * dx, 0f, 100f * dz), 1, clear: false);
        Terrain terrain1 = Generate(landscape1, 0.2f)[0];
        Terrain terrain2 = Generate(landscape2, 0.6f)[0];
        // A weight of 0.25 from 0.2 toward 0.6 gives 0.2 + 0.25 × 0.4 = 0.3 on both sides of the
        // seam.
        Assert.True(LBLandscapeTerrain.StitchLandscapes(landscape1, landscape2, 20, 0.25f, true));

        // the seam point in the middle of terrain1's facing edge, and the opposite one on terrain2
        int column = dx > 0 ? 32 : (dx < 0 ? 0 : 16), row = dz > 0 ? 32 : (dz < 0 ? 0 : 16);
        float[,] heights1 = Heights(terrain1), heights2 = Heights(terrain2);
        Assert.Equal(0.3f, heights1[row, column], 1e-4f);
        Assert.Equal(0.3f, heights2[32 - row, 32 - column], 1e-4f);
        // The far edges, beyond the 20 m stitch distance, keep their own heights.
        Assert.Equal(0.2f, heights1[32 - row, 32 - column], 1e-4f);
        Assert.Equal(0.6f, heights2[row, column], 1e-4f);

        // Stitching landscapes here links the terrains as neighbours both ways; StitchTerrainEdge
        // called with false below leaves them unlinked.
        Assert.Same(terrain2, dx > 0 ? terrain1.rightNeighbor : dx < 0 ? terrain1.leftNeighbor : dz > 0 ? terrain1.topNeighbor : terrain1.bottomNeighbor);
        Assert.Same(terrain1, dx > 0 ? terrain2.leftNeighbor : dx < 0 ? terrain2.rightNeighbor : dz > 0 ? terrain2.bottomNeighbor : terrain2.topNeighbor);
    }

    [Fact]
    public void StitchLandscapes_NullApartOrOverlappingLandscapes_AreNotStitched()
    {
        LBLandscape landscape1 = TestScene.CreateLandscape("L1", Vector3.zero, 1);
        // There is a 200 m gap to the apart landscape, and the overlapping one shares 50 m.
        LBLandscape apart = TestScene.CreateLandscape("L2", new Vector3(300f, 0f, 0f), 1, clear: false);
        LBLandscape overlapping = TestScene.CreateLandscape("L3", new Vector3(50f, 0f, 0f), 1, clear: false);
        Assert.False(LBLandscapeTerrain.StitchLandscapes(null, landscape1, 20, 0.5f));
        Assert.False(LBLandscapeTerrain.StitchLandscapes(landscape1, apart, 20, 0.5f));
        Assert.False(LBLandscapeTerrain.StitchLandscapes(landscape1, overlapping, 20, 0.5f));
    }

    [Fact]
    public void StitchTerrainEdge_StitchesTheNamedEdgeAndRefusesBadArguments()
    {
        LBLandscape landscape1 = TestScene.CreateLandscape("L1", Vector3.zero, 1);
        LBLandscape landscape2 = TestScene.CreateLandscape("L2", new Vector3(100f, 0f, 0f), 1, clear: false);
        Terrain terrain1 = Generate(landscape1, 0.2f)[0];
        Terrain[] terrains2 = Generate(landscape2, 0.6f);
        System.Func<Terrain, string, Terrain[], int, bool> stitch = (terrain, edge, stitchTo, distance) =>
            LBLandscapeTerrain.StitchTerrainEdge(landscape1, landscape2, terrain, edge, new Rect(0f, 0f, 100f, 100f), stitchTo, distance, 0.25f, false);
        // The edge name is matched regardless of case: "right" here, "RIGHT" elsewhere.
        Assert.True(stitch(terrain1, "right", terrains2, 20));
        Assert.Equal(0.3f, Heights(terrain1)[16, 32], 1e-4f);
        Assert.Equal(0.3f, Heights(terrains2[0])[16, 0], 1e-4f);
        Assert.Null(terrain1.rightNeighbor);

        Assert.False(stitch(null, "RIGHT", terrains2, 20));
        Assert.False(stitch(terrain1, "MIDDLE", terrains2, 20));
        Assert.False(stitch(terrain1, "RIGHT", null, 20));
        Assert.False(stitch(terrain1, "RIGHT", new Terrain[0], 20));
        // Distances of 0 and 101 (over the 100 m terrain width) are refused.
        Assert.False(stitch(terrain1, "RIGHT", terrains2, 0));
        Assert.False(stitch(terrain1, "RIGHT", terrains2, 101));
    }

    // terrain2 starts 10 m up along Z, so terrain1's first corner has no neighbour: terrain2 is stitched by its own resolution
    [Fact]
    public void StitchTerrainEdge_NeighbourMissingTheFirstCorner_IsStitchedWhereItStarts()
    {
        LBLandscape landscape1 = TestScene.CreateLandscape("L1", Vector3.zero, 1);
        LBLandscape landscape2 = TestScene.CreateLandscape("L2", new Vector3(100f, 0f, 10f), 1, clear: false);
        Terrain terrain1 = Generate(landscape1, 0.2f)[0];
        Terrain[] terrains2 = Generate(landscape2, 0.6f);

        // terrain1's corner at z = 0 lies below where terrain2 starts, at z = 10.
        Assert.True(LBLandscapeTerrain.StitchTerrainEdge(landscape1, landscape2, terrain1, "RIGHT", new Rect(0f, 0f, 100f, 100f), terrains2, 20, 0.25f, false));

        // terrain1's edge at z = 50 m meets terrain2's edge row 13 (z = 40.6 m in terrain2)
        Assert.Equal(0.3f, Heights(terrain1)[16, 32], 1e-4f);
        Assert.Equal(0.3f, Heights(terrains2[0])[13, 0], 1e-4f);
    }
}
