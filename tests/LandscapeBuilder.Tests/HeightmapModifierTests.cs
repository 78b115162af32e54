/*
 * Tests the area modifiers and heightmap exports of LBLandscapeTerrain by building a fresh flat
 * terrain, running one modifier or export call on it, and comparing single heights or pixels with
 * values traced from the inputs. Each test gets its own landscape from TestScene, so no heights
 * carry over between tests. Points are chosen inside the rectangle, on its edges and outside it,
 * to pin down where each modifier applies.
 */
using UnityEngine;
using Xunit;
using static LBModifierImageOperations;
using static LBModifierOperations;
using static LBModifierTerrainOperations;

/// <summary>
/// The area modifiers and the heightmap exports, on a terrain of 33x33 heights, 100 m wide and high, at the origin:
/// height (column, row) lies at world (3.125 x column, 3.125 x row). The modifiers' rectangle is (25, 25, 50, 50).
/// </summary>
public class HeightmapModifierTests
{
    /// <summary>
    /// World 25 to 75 m spans columns and rows 8 to 24 (25 / 3.125 = 8, 75 / 3.125 = 24); its
    /// centre, 50 m, is column and row 16.
    /// </summary>
    static readonly Rect selection = new Rect(25f, 25f, 50f, 50f);

    static TerrainData FlatTerrain(float height)
    {
        TerrainData tData = TestScene.CreateLandscape("L", Vector3.zero, 1).GetComponentInChildren<Terrain>().terrainData;
        TestScene.SetFlat(tData, height);
        return tData;
    }

    /// <summary>
    /// GetHeights takes column then row and returns a [row, column] array, so a 1x1 read is always
    /// [0, 0].
    /// </summary>
    static float At(TerrainData tData, int column, int row) { return tData.GetHeights(column, row, 1, 1)[0, 0]; }

    static Texture2D Grey(float grey)
    {
        Texture2D image = new Texture2D(4, 4);
        for (int y = 0; y < 4; y++) { for (int x = 0; x < 4; x++) { image.SetPixel(x, y, new Color(grey, grey, grey)); } }
        return image;
    }

    // Blended edges: the full heightDelta at the centre, nothing at the rectangle's edge
    [Theory]
    [InlineData(false, -1f)]
    [InlineData(true, 1f)]
    public void CraterModifier_BlendedEdges_SinksOrRaisesTheCentre(bool inverse, float sign)
    {
        TerrainData tData = FlatTerrain(0.5f);
        LBLandscapeTerrain.CraterModifier(tData, 0.2f, inverse, Vector3.zero, selection, true);
        // (8, 8) is the rectangle's corner and (3, 16) lies at x = 9.375, outside it, so both keep
        // 0.5.
        Assert.Equal(0.5f + sign * 0.2f, At(tData, 16, 16), 1e-4f);
        Assert.Equal(0.5f, At(tData, 8, 8), 1e-4f);
        Assert.Equal(0.5f, At(tData, 3, 16), 1e-4f);
    }

    // Unblended: every height inside the rectangle, its corner (25, 25) included, gets the full depth heightDelta
    [Fact]
    public void CraterModifier_UnblendedEdges_SinksTheWholeRectangleToTheFullDepth()
    {
        TerrainData tData = FlatTerrain(0.5f);
        LBLandscapeTerrain.CraterModifier(tData, 0.2f, false, Vector3.zero, selection, false);
        Assert.Equal(0.3f, At(tData, 8, 8), 1e-4f);
        Assert.Equal(0.3f, At(tData, 16, 16), 1e-4f);
        // Column 24 is x = 75, the rectangle's far edge; Rect.Contains excludes xMax, so this
        // height stays 0.5.
        Assert.Equal(0.5f, At(tData, 24, 16), 1e-4f);
    }

    [Fact]
    public void NoiseModifier_AddsCentredNoiseInsideTheRectangle()
    {
        TerrainData tData = FlatTerrain(0.5f);
        LBLandscapeTerrain.NoiseModifier(tData, 3, 40f, false, 0.2f, Vector3.zero, selection, false);
        for (int row = 0; row < 33; row++)
        {
            for (int column = 0; column < 33; column++)
            {
                Vector2 point = new Vector2(3.125f * column, 3.125f * row);
                // The noise is scaled by 0.2 and shifted down by half of that, 0.1, so it is
                // centred on the old height; selection.Contains picks which heights change.
                float expected = selection.Contains(point) ? 0.5f + LBNoise.PerlinFractalNoise(point.x / 40f, point.y / 40f, 3, 2f, 0.5f, false) * 0.2f - 0.1f : 0.5f;
                Assert.Equal(expected, At(tData, column, row), 1e-4f);
            }
        }
    }

    // Flattening 0.5 with the angle taken as 0.5: a height h below the middle gains deposition x (0.25 - 0.5 x (SignedPow(2h - 1, 0.5) x 0.5 + 0.5)),
    // one above it loses erosion x the opposite
    [Theory]
    [InlineData(0.25f, 0.338388f)]
    [InlineData(0.75f, 0.661612f)]
    public void ErosionModifier_FractionalFlattening_DepositsLowAndErodesHighWithoutNaN(float height, float expected)
    {
        TerrainData tData = FlatTerrain(height);
        // A rectangle from -1 to 101 m covers every height, including the 100 m edges. For h =
        // 0.25: 2h - 1 = -0.5, SignedPow gives -0.7071, times 0.5 plus 0.5 gives 0.1464, halved
        // 0.0732; 0.25 - 0.0732 = 0.1768, times 0.5 gives 0.0884, and 0.25 + 0.0884 = 0.3384.
        LBLandscapeTerrain.ErosionModifier(tData, 1f, 0.5f, 0.5f, 0.5f, Vector3.zero, new Rect(-1f, -1f, 102f, 102f), false);
        foreach (float newHeight in tData.GetHeights(0, 0, 33, 33)) { Assert.Equal(expected, newHeight, 1e-4f); }
    }

    [Theory]
    [InlineData(false, 0.2f)]
    [InlineData(true, 0.5f)]
    public void FlattenModifier_SetsTheFlattenHeightInsideTheRectangleOnly(bool blendEdges, float expectedNearCorner)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
        foreach (Terrain terrain in terrains) { TestScene.SetFlat(terrain.terrainData, 0.5f); }
        // The rectangle spans 75 to 125 m on both axes, so it crosses all four terrains around
        // their shared corner at (100, 100); each terrain gets the same world rectangle and its
        // own position.
        Rect across = new Rect(75f, 75f, 50f, 50f);
        foreach (Terrain terrain in terrains) { LBLandscapeTerrain.FlattenModifier(terrain.terrainData, 0.2f, terrain.transform.position, across, blendEdges, 0.5f); }
        // Column 32, row 32 of x0z0 and column 0, row 0 of x1z1 are both world (100, 100), the
        // rectangle's centre, so they agree at 0.2.
        Assert.Equal(0.2f, At(terrains[0].terrainData, 32, 32), 1e-4f);
        Assert.Equal(0.2f, At(terrains[3].terrainData, 0, 0), 1e-4f);
        // Column 7, row 7 of x1z1 is world (121.875, 121.875), near the rectangle's far corner:
        // 0.2 without blending, 0.5 with blending.
        Assert.Equal(expectedNearCorner, At(terrains[3].terrainData, 7, 7), 1e-4f);
        Assert.Equal(0.5f, At(terrains[0].terrainData, 16, 32), 1e-4f);
    }

    // Constant curve 0.5 and height scale 0.4 give 0.2, combined with the height 0.5 by the mode (3: replace), then 0.05 (noiseOffset.y) added
    [Theory]
    [InlineData(LBModifierTerrainMethod.Add, 0.75f)]
    [InlineData(LBModifierTerrainMethod.Subtract, 0.35f)]
    [InlineData(LBModifierTerrainMethod.Multiply, 0.15f)]
    [InlineData((LBModifierTerrainMethod)3, 0.25f)]
    public void TopographyModifier_CombinesTheNoiseByMode(LBModifierTerrainMethod mode, float expected)
    {
        TerrainData tData = FlatTerrain(0.5f);
        // Add gives 0.5 + 0.2 + 0.05 = 0.75, Subtract 0.5 - 0.2 + 0.05 = 0.35, Multiply 0.5 x 0.2
        // + 0.05 = 0.15, and mode 3 gives 0.2 + 0.05 = 0.25.
        LBLandscapeTerrain.TopographyModifier(tData, (int)mode, Vector3.zero, 3, 100f, new Vector3(0f, 0.05f, 0f), 2f, 2f, 0.5f, true, true, 0.2f, 1, AnimationCurve.Linear(0f, 0.5f, 1f, 0.5f), 0.4f, selection, false, 0.5f);
        Assert.Equal(expected, At(tData, 16, 16), 1e-4f);
        Assert.Equal(expected, At(tData, 9, 20), 1e-4f);
        Assert.Equal(0.5f, At(tData, 3, 16), 1e-4f);
    }

    // A uniform grey image with height scale 0.5 on the height 0.5; landforms: offset 0.5, blend rate 0.5 of the greyscale range 0-1
    [Theory]
    [InlineData(LBModifierImageMethod.Add, ModifierLandformCategory.Hills, 0.6f, 0.8f)]
    [InlineData(LBModifierImageMethod.Subtract, ModifierLandformCategory.Hills, 0.6f, 0.2f)]
    [InlineData(LBModifierImageMethod.Multiply, ModifierLandformCategory.Hills, 0.6f, 0.15f)]
    [InlineData(LBModifierImageMethod.Replace, ModifierLandformCategory.Hills, 0.6f, 0.3f)]
    [InlineData(LBModifierImageMethod.ReplaceLandform, ModifierLandformCategory.Hills, 0.6f, 0.8f)]
    [InlineData(LBModifierImageMethod.ReplaceLandform, ModifierLandformCategory.Valleys, 0.6f, 0.2f)]
    [InlineData(LBModifierImageMethod.ReplaceLandform, ModifierLandformCategory.Hills, 0.25f, 0.5625f)]
    [InlineData(LBModifierImageMethod.ReplaceLandform, ModifierLandformCategory.Hills, 0f, 0.5f)]
    public void ImageModifier_CombinesTheImageByMode(LBModifierImageMethod mode, ModifierLandformCategory category, float grey, float expected)
    {
        TerrainData tData = FlatTerrain(0.5f);
        LBModifierImage lbModifierImage = new LBModifierImage();
        lbModifierImage.modifierLandformCategory = category;
        lbModifierImage.heightOffset = 0.5f;
        // With Add and grey 0.6, the identity curve times scale 0.5 gives 0.3, so 0.5 + 0.3 = 0.8;
        // Multiply gives 0.5 x 0.3 = 0.15. Column 30 is x = 93.75, outside the rectangle.
        LBLandscapeTerrain.ImageModifier(tData, Grey(grey), (int)mode, AnimationCurve.Linear(0f, 0f, 1f, 1f), 0.5f, Vector3.zero, selection, false, lbModifierImage);
        Assert.Equal(expected, At(tData, 16, 16), 1e-4f);
        Assert.Equal(0.5f, At(tData, 30, 16), 1e-4f);
    }

    [Fact]
    public void ExportImageBasedHeightmap_EachTerrainPaintsItsPartOfTheImage()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
        // One 5x5 image is shared by all four terrains. In hierarchy order x0z0, x0z1, x1z0, x1z1,
        // terrain i is flat at 0.1 x (i + 1), so each image corner shows the terrain under it.
        Texture2D image = new Texture2D(5, 5);
        for (int i = 0; i < terrains.Length; i++)
        {
            TestScene.SetFlat(terrains[i].terrainData, 0.1f * (i + 1));
            LBLandscapeTerrain.ExportImageBasedHeightmap(terrains[i].terrainData, terrains[i].transform.position, landscape.size, Vector3.zero, image);
        }
        // This call passes a null image; the asserts below only need it to leave the shared image
        // unchanged.
        LBLandscapeTerrain.ExportImageBasedHeightmap(terrains[0].terrainData, Vector3.zero, landscape.size, Vector3.zero, null);
        Assert.Equal(0.1f, image.GetPixel(0, 0).r, 1e-4f);
        Assert.Equal(0.2f, image.GetPixel(0, 4).r, 1e-4f);
        Assert.Equal(0.3f, image.GetPixel(4, 0).r, 1e-4f);
        // The green channel and full alpha show the grey is written to more than red.
        Assert.Equal(0.4f, image.GetPixel(4, 4).g, 1e-4f);
        Assert.Equal(1f, image.GetPixel(4, 4).a);
    }

    // A terrain rising 45 degrees along X: red and green hold the height in 255ths and the rest, blue and alpha the normal's X and Z
    [Fact]
    public void ExportImageBasedHeightmapSingleTerrain_PacksHeightAndNormalIntoThePixels()
    {
        // Heights rising from 0 to 1 across 100 m on a terrain 100 m high form a 45 degree slope
        // along X.
        TerrainData tData = FlatTerrain(0f);
        float[,] ramp = new float[33, 33];
        for (int z = 0; z < 33; z++) { for (int x = 0; x < 33; x++) { ramp[z, x] = x / 32f; } }
        tData.SetHeights(0, 0, ramp);
        Texture2D texture = LBLandscapeTerrain.ExportImageBasedHeightmapSingleTerrain(tData, false);
        // 33 heights give 32 pixels per row.
        Assert.Equal(32, texture.width);
        // Index 5 x 32 + 10 is pixel row 5, column 10.
        Color32 pixel = texture.GetPixels32()[5 * 32 + 10];
        // height 10 / 31 x 255 = 82.26: red 82, green 0.26 x 255 = 65.8 floored
        Assert.Equal(82, pixel.r);
        Assert.Equal(65, pixel.g);
        // The 45 degree slope's normal has X = -sqrt(0.5), mapped from -1..1 to 0..255 as (0.5 +
        // 0.5 x X) x 255.
        Assert.Equal(Mathf.RoundToInt((0.5f - 0.5f * Mathf.Sqrt(0.5f)) * 255f), pixel.b);
        // The normal's Z is 0, which maps to 127.5 and rounds to 128.
        Assert.Equal(128, pixel.a);
        Assert.Null(LBLandscapeTerrain.ExportImageBasedHeightmapSingleTerrain(null, false));
    }
}
