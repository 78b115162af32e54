/*
 * Each test starts from a freshly cleared scene with one 100 m terrain of 33 x 33 heights. It
 * fills the landscape's texture list with CreateTexture, then calls RTPEnable,
 * RTPUpdateTessellationMaps or RTPValidation. The asserts read back what RTPEnable wrote into the
 * ReliefTerrain component, its globalSettingsHolder and the scene's RTP_LODmanager, and check that
 * turning it off removes the component. The scene and Landscape Builder's loop variables are
 * static, so these tests rely on the assembly-wide setting in TestScene that runs tests one at a
 * time.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The Relief Terrain Pack jobs of LBIntegration, on a one-terrain landscape
/// </summary>
public class ReliefTerrainTests
{
    /// <summary>
    /// Set afresh for every test, since xUnit builds a new instance of the class for each test and
    /// the constructor rebuilds the scene.
    /// </summary>
    private LBLandscape landscape;
    private Terrain terrain;

    public ReliefTerrainTests()
    {
        // TestScene's defaults give one terrain 100 m wide and high with 33 x 33 heights, after
        // clearing whatever the last test left.
        landscape = TestScene.CreateLandscape("LS", Vector3.zero, 1);
        terrain = landscape.GetComponentInChildren<Terrain>();
    }

    /// <summary>
    /// A texture whose normal map (4 x 4) and height map (size x size) are of one colour each, or null
    /// </summary>
    private static LBTerrainTexture CreateTexture(Color? normal, float? height, int size = 64)
    {
        // Only the height map follows size; the normal map is always 4 x 4, and Pixel reads (1,
        // 1), which lies inside both.
        return new LBTerrainTexture
        {
            normalMap = normal.HasValue ? LBTextureOperations.CreateTexture(4, 4, normal.Value) : null,
            heightMap = height.HasValue ? LBTextureOperations.CreateTexture(size, size, new Color(height.Value, height.Value, height.Value)) : null
        };
    }

    /// <summary>
    /// Every map here is of one colour, so any pixel stands for the whole texture; the Color32
    /// conversion gives the 0..255 bytes the asserts compare, e.g. 0.2 gives 51.
    /// </summary>
    private static Color32 Pixel(Texture2D texture) { return texture.GetPixel(1, 1); }

    [Fact]
    public void RTPEnable_FillsTheGlobalSettingsFromTheEnabledTextures_ThenRemovesReliefTerrain()
    {
        // The tile size of this first enabled texture is what the asserts later find in
        // ReliefTransform.
        LBTerrainTexture first = CreateTexture(new Color(0.2f, 0.4f, 1f), 0.2f);
        first.tileSize = new Vector2(30f, 40f);
        LBTerrainTexture disabled = CreateTexture(new Color(0.9f, 0.9f, 1f), 0.9f);
        disabled.isDisabled = true;
        LBTerrainTexture last = CreateTexture(new Color(0.6f, 0.8f, 1f), 0.6f);
        // Enabled layers in order: first, a texture with neither map, and last; the disabled one
        // is expected to be skipped, so three layers reach RTP.
        landscape.terrainTexturesList.AddRange(new[] { first, disabled, CreateTexture(null, null), last });
        Assert.True(LBIntegration.isRTPInstalled(true));
        // The first flag enables Relief Terrain; the later call with it false removes the
        // component.
        Assert.True(LBIntegration.RTPEnable(landscape, terrain, true, true, true, true));

        ReliefTerrainGlobalSettingsHolder holder = terrain.GetComponent<ReliefTerrain>().globalSettingsHolder;
        // The range 0..3 takes the first three slots: the layer without a normal map keeps a null
        // there.
        Assert.Equal(new[] { first.normalMap, null, last.normalMap }, holder.Bumps[0..3]);
        // normal maps combined in pairs, a missing one flat (128): x, y of the even layer in red, green; of the odd one in blue, alpha
        Assert.Equal(new Color32(51, 102, 128, 128), Pixel(holder.Bump01));
        Assert.Equal(new Color32(153, 204, 128, 128), Pixel(holder.Bump23));
        // height maps packed one a channel, a missing one and the padding white
        Assert.Equal(64, holder.HeightMap.width);
        // Channels by layer: first 0.2 gives 51, the empty layer 255, last 0.6 gives 153, and
        // alpha is padding at 255; the disabled texture's 0.9 appears nowhere.
        Assert.Equal(new Color32(51, 255, 153, 255), Pixel(holder.HeightMap));
        // Three layers fit the four channels of the first height map, so no second one is made.
        Assert.Null(holder.HeightMap2);
        Assert.Equal(new Vector4(30f, 40f, 0f, 0f), holder.ReliefTransform);
        // Without tessellation these are 5 and 0; the tessellation test expects 50 and -0.5.
        Assert.Equal(new[] { 5f, 0f }, new[] { holder.distance_start, holder.RTP_MIP_BIAS });
        RTP_LODmanager lodManager = Object.FindObjectOfType<RTP_LODmanager>();
        Assert.True(lodManager.dont_sync && lodManager.RTP_SUPER_DETAIL_ADD && lodManager.RTP_SUPER_DETAIL_FIRST);
        Assert.False(lodManager.RTP_CUT_HOLES || lodManager.RTP_TESSELLATION || lodManager.RTP_HEIGHTMAP_SAMPLE_BICUBIC);

        Assert.True(LBIntegration.RTPEnable(landscape, terrain, false, true, true, true));
        Assert.Null(terrain.GetComponent<ReliefTerrain>());
    }

    [Fact]
    public void RTPEnable_WithTessellation_MakesTheTerrainHeightmap_AndRTPUpdateTessellationMapsRemakesIt()
    {
        landscape.rtpUseTessellation = true;
        // One texture with neither map, so the global normal map can come only from the terrain
        // heights.
        landscape.terrainTexturesList.Add(CreateTexture(null, null));
        TestScene.SetFlat(terrain.terrainData, 0.5f);
        Assert.True(LBIntegration.RTPEnable(landscape, terrain, true, true, true, true));
        ReliefTerrain reliefTerrain = terrain.GetComponent<ReliefTerrain>();
        // 33 heights give a 32 x 32 map.
        Assert.Equal(32, reliefTerrain.NormalGlobal.width); // heightmap resolution - 1
        Assert.Equal(127, Pixel(reliefTerrain.NormalGlobal).r); // floor(0.5 * 255)
        Assert.Equal(new[] { 6f, 20f, 50f, -0.5f }, new[] { reliefTerrain.globalSettingsHolder._TessSubdivisions, reliefTerrain.globalSettingsHolder._TessSubdivisionsFar, reliefTerrain.globalSettingsHolder.distance_start, reliefTerrain.globalSettingsHolder.RTP_MIP_BIAS });
        Assert.True(Object.FindObjectOfType<RTP_LODmanager>().RTP_TESSELLATION);

        // New heights are only read when the maps are remade.
        TestScene.SetFlat(terrain.terrainData, 0.25f);
        LBIntegration.RTPUpdateTessellationMaps(landscape, new[] { terrain }, true);
        Assert.Equal(63, Pixel(reliefTerrain.NormalGlobal).r); // floor(0.25 * 255)
        // With tessellation off, the update leaves the map as it was: heights of 0.75 would
        // otherwise give 191.
        landscape.rtpUseTessellation = false;
        TestScene.SetFlat(terrain.terrainData, 0.75f);
        LBIntegration.RTPUpdateTessellationMaps(landscape, new[] { terrain }, true);
        Assert.Equal(63, Pixel(reliefTerrain.NormalGlobal).r);
    }

    [Fact]
    public void RTPJobs_WithoutLandscape_DoNothing()
    {
        // A null landscape makes both jobs return false, and RTPEnable adds no component.
        Assert.False(LBIntegration.RTPEnable(null, terrain, true, true, true, true));
        Assert.Null(terrain.GetComponent<ReliefTerrain>());
        Assert.False(LBIntegration.RTPValidation(null, true));
    }

    [Theory]
    [InlineData(false, 64, 128, true)]
    [InlineData(true, 64, 64, true)]
    [InlineData(true, 64, 128, false)]
    public void RTPValidation_WithTessellation_WantsHeightMapsOfOneSize(bool useTessellation, int size1, int size2, bool expected)
    {
        landscape.rtpUseTessellation = useTessellation;
        // This disabled height map is 32 wide yet the 64 and 64 case still passes, so disabled
        // textures are left out of the size check.
        LBTerrainTexture disabled = CreateTexture(null, 0f, 32);
        disabled.isDisabled = true;
        // Only the two enabled height maps are compared; without tessellation their sizes may
        // differ.
        landscape.terrainTexturesList.AddRange(new[] { CreateTexture(null, 0f, size1), CreateTexture(null, null), disabled, CreateTexture(null, 0f, size2) });
        Assert.Equal(expected, LBIntegration.RTPValidation(landscape, true));
    }
}
