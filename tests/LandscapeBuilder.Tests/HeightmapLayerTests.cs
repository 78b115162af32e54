using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static LBLayer;

/// <summary>
/// HeightmapFromLayers, the Perlin, image and masked heightmaps, and smoothing from layers, on a landscape of 2x2 terrains
/// of 33x33 heights, 100 m wide and high (in hierarchy order x0z0, x0z1, x1z0, x1z1)
/// </summary>
public class HeightmapLayerTests
{
    /// <summary>
    /// Both keys hold the value, so the curve gives that value everywhere between 0 and 1, and the
    /// noise beneath it has no effect.
    /// </summary>
    static AnimationCurve Constant(float value) { return AnimationCurve.Linear(0f, value, 1f, value); }

    static LBLayer Perlin(LayerType type, float output, float heightScale)
    {
        LBLayer layer = new LBLayer();
        layer.type = type;
        layer.outputCurveModifiers.Add(Constant(output));
        layer.heightScale = heightScale;
        // With a constant output curve, a layer gives output × heightScale at every point; for
        // example, 0.4 × 0.5 = 0.2 for the base used below.
        layer.downscaling = 4f;
        return layer;
    }

    static LBLayer Image(LayerType type, Texture2D image, float imageHeightScale)
    {
        LBLayer layer = new LBLayer();
        layer.type = type;
        layer.heightmapImage = image;
        layer.imageHeightScale = imageHeightScale;
        return layer;
    }

    // A layer of the type: Perlin with output 0.5 or an image of grey 0.5, with scale 0.4
    static LBLayer Layer(LayerType type) { return (int)type < 4 ? Perlin(type, 0.5f, 0.4f) : Image(type, Grey(4, 0.5f), 0.4f); }

    // An image whose pixel row k (from the bottom) has the grey of rows[k]
    static Texture2D Grey(int width, params float[] rows)
    {
        Texture2D image = new Texture2D(width, rows.Length);
        for (int y = 0; y < rows.Length; y++) { for (int x = 0; x < width; x++) { image.SetPixel(x, y, new Color(rows[y], rows[y], rows[y])); } }
        return image;
    }

    // Runs the layers on every terrain of the landscape, as the editor does
    static Terrain[] Generate(LBLandscape landscape, params LBLayer[] layers)
    {
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
        foreach (Terrain terrain in terrains)
        {
            // Each terrain passes its own position but the landscape's size and position, so
            // layers sample landscape-wide coordinates and neighbouring terrains agree at their
            // seams.
            LBLandscapeTerrain.HeightmapFromLayers(landscape, terrain.terrainData, terrain.transform.position, landscape.size, landscape.transform.position, new List<LBLayer>(layers));
        }
        return terrains;
    }

    // The height at a world point on the heightmap grid of the 2x2 landscape's terrain that holds it (its min edges included)
    static float HeightAt(LBLandscape landscape, float x, float z)
    {
        x -= landscape.transform.position.x;
        z -= landscape.transform.position.z;
        // A point on x = 100 falls to terrain x1, not x0, because the terrains' min edges are
        // included.
        int terrainX = (int)(x / 100f), terrainZ = (int)(z / 100f);
        // The index terrainX * 2 + terrainZ follows the hierarchy order x0z0, x0z1, x1z0, x1z1.
        TerrainData tData = landscape.GetComponentsInChildren<Terrain>()[terrainX * 2 + terrainZ].terrainData;
        // The grid step is 100 / 32 = 3.125 m, and each terrain starts 32 steps after the last
        // because edge heights are shared. For example, x = 150 gives 48 - 32 = column 16 of
        // terrain x1.
        return tData.GetHeights(Mathf.RoundToInt(x / 3.125f) - 32 * terrainX, Mathf.RoundToInt(z / 3.125f) - 32 * terrainZ, 1, 1)[0, 0];
    }

    static void AssertAll(Terrain[] terrains, float expected)
    {
        foreach (Terrain terrain in terrains) { foreach (float height in terrain.terrainData.GetHeights(0, 0, 33, 33)) { Assert.Equal(expected, height, 1e-4f); } }
    }

    // A Perlin base layer whose output curve is the constant 0.6, or an image base layer of uniform grey 0.6, with scale 0.5
    [Theory]
    [InlineData(LayerType.PerlinBase)]
    [InlineData(LayerType.ImageBase)]
    public void HeightmapFromLayers_BaseLayer_GivesItsConstantTimesItsScaleEverywhere(LayerType type)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        // Both cases give 0.6 × 0.5 = 0.3.
        AssertAll(Generate(landscape, type == LayerType.PerlinBase ? Perlin(type, 0.6f, 0.5f) : Image(type, Grey(8, 0.6f, 0.6f), 0.5f)), 0.3f);
    }

    [Fact]
    public void HeightmapFromLayers_NullLandscapeDisabledLayerOrNullImage_AddNothing()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 1);
        TerrainData tData = landscape.GetComponentInChildren<Terrain>().terrainData;
        TestScene.SetFlat(tData, 0.5f);
        List<LBLayer> layers = new List<LBLayer> { Perlin(LayerType.PerlinBase, 0.6f, 0.5f) };
        // A null landscape returns the same TerrainData untouched, so the flat 0.5 survives.
        Assert.Same(tData, LBLandscapeTerrain.HeightmapFromLayers(null, tData, Vector3.zero, landscape.size, Vector3.zero, layers));
        Assert.Equal(0.5f, tData.GetHeights(5, 5, 1, 1)[0, 0]);

        // the layers build the heights from zero: a skipped layer leaves 0
        layers[0].isDisabled = true;
        // An image layer without an image adds nothing; together with the disabled base, the
        // earlier 0.5 is replaced by 0.
        layers.Add(Image(LayerType.ImageBase, null, 1f));
        LBLandscapeTerrain.HeightmapFromLayers(landscape, tData, Vector3.zero, landscape.size, Vector3.zero, layers);
        Assert.Equal(0f, tData.GetHeights(5, 5, 1, 1)[0, 0]);
    }

    // On a Perlin base of 0.2, a layer of output 0.5 and height scale 0.4 (amounts 0.5, downscaling 4), or a grey 0.5 image of scale 0.4
    [Theory]
    [InlineData(LayerType.PerlinAdditive, 0.3f)]
    [InlineData(LayerType.PerlinSubtractive, 0.1f)]
    [InlineData(LayerType.PerlinDetail, 0.25f)]
    [InlineData(LayerType.ImageBase, 0.4f)]
    [InlineData(LayerType.ImageAdditive, 0.3f)]
    [InlineData(LayerType.ImageSubtractive, 0.1f)]
    [InlineData(LayerType.ImageDetail, 0.4f)]
    public void HeightmapFromLayers_SecondLayer_AddsOrSubtractsByItsType(LayerType type, float expected)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        LBLayer second = Layer(type);
        // The base gives 0.4 × 0.5 = 0.2. Additive and subtractive layers move it by 0.5 × 0.4
        // halved by the amount 0.5, which is 0.1. A second image base or an image detail layer
        // adds its full 0.2, giving 0.4.
        AssertAll(Generate(landscape, Perlin(LayerType.PerlinBase, 0.4f, 0.5f), second), expected);
    }

    // A base layer restricted to the landscape-relative rect (50, 50, 100, 100) of a landscape placed at (1000, 0, 2000)
    [Theory]
    [InlineData(LayerType.PerlinBase)]
    [InlineData(LayerType.ImageBase)]
    public void HeightmapFromLayers_RestrictedArea_OnlyInsideTheLandscapeRelativeRect(LayerType type)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", new Vector3(1000f, 0f, 2000f), 2);
        LBLayer layer = type == LayerType.PerlinBase ? Perlin(type, 0.6f, 0.5f) : Image(type, Grey(4, 0.6f), 0.5f);
        layer.restrictArea = true;
        layer.areaRect = new Rect(50f, 50f, 100f, 100f);
        // With no blend width, the rect's min edge still counts as outside, as the assertion on
        // its edge shows.
        layer.areaBlendRate = 0f;
        Generate(landscape, layer);
        // The world point (1100, 2100) is landscape-relative (100, 100), inside the rect
        // (50..150).
        Assert.Equal(0.3f, HeightAt(landscape, 1100f, 2100f), 1e-4f);
        Assert.Equal(0f, HeightAt(landscape, 1050f, 2100f), 1e-4f); // on the rect's edge: blended out
        Assert.Equal(0f, HeightAt(landscape, 1025f, 2100f), 1e-4f);
    }

    // On a Perlin base of 0.2, an additive layer of 0.1 weighed by a height filter with a linear curve
    [Theory]
    [InlineData(0.1f, 0.3f, 0.25f)]
    [InlineData(0.3f, 0.5f, 0.2f)]
    public void HeightmapFromLayers_HeightFilter_WeighsByTheHeightBelowInItsRange(float minHeight, float maxHeight, float expected)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        LBLayer additive = Perlin(LayerType.PerlinAdditive, 0.5f, 0.4f);
        LBLayerFilter filter = new LBLayerFilter();
        filter.minHeight = minHeight;
        filter.maxHeight = maxHeight;
        // With range 0.1..0.3, the base 0.2 sits halfway, so the weight is 0.5 and 0.1 × 0.5 =
        // 0.05 is added, giving 0.25. With range 0.3..0.5, the base lies below the range, so the
        // weight is 0 and the height stays 0.2.
        filter.heightCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        additive.filters.Add(filter);
        AssertAll(Generate(landscape, Perlin(LayerType.PerlinBase, 0.4f, 0.5f), additive), expected);
    }

    // Terrains sloping at 45 degrees before the run; a flat Perlin base of 0.2, then a layer weighed by an inclination
    // filter 0-90 degrees with a linear curve. Detail layers see the layers before them; the others see the terrain.
    [Theory]
    [InlineData(LayerType.PerlinAdditive, 0.25f)]
    [InlineData(LayerType.PerlinDetail, 0.2f)]
    [InlineData(LayerType.ImageDetail, 0.2f)]
    public void HeightmapFromLayers_InclinationFilter_WeighsByTheSlope(LayerType type, float expected)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        float[,] ramp = new float[33, 33];
        // The terrains are 100 m wide and 100 m high, so a rise of x / 32 climbs 3.125 m per 3.125
        // m step, which is 45 degrees.
        for (int z = 0; z < 33; z++) { for (int x = 0; x < 33; x++) { ramp[z, x] = x / 32f; } }
        foreach (Terrain terrain in landscape.GetComponentsInChildren<Terrain>()) { terrain.terrainData.SetHeights(0, 0, ramp); }
        LBLayer layer = Layer(type);
        LBLayerFilter filter = new LBLayerFilter();
        filter.type = LBLayerFilter.LayerFilterType.Inclination;
        // 45 of 90 degrees gives weight 0.5, so the additive adds 0.05. Detail layers see the flat
        // base, where the weight is 0.
        filter.inclinationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        layer.filters.Add(filter);
        AssertAll(Generate(landscape, Perlin(LayerType.PerlinBase, 0.4f, 0.5f), layer), expected);
    }

    // A map white over the landscape's left half and black over its right half, matched against white;
    // on a Perlin base of 0.2, a Perlin additive layer of 0.1 or an image detail layer of 0.2
    [Theory]
    [InlineData(LayerType.PerlinAdditive, false, 0.3f, 0.2f)]
    [InlineData(LayerType.PerlinAdditive, true, 0.3f, 0.3f)]
    [InlineData(LayerType.ImageDetail, false, 0.4f, 0.2f)]
    [InlineData(LayerType.ImageDetail, true, 0.2f, 0.4f)]
    public void HeightmapFromLayers_MapFilter_KeepsTheLayerWhereTheMapMatches(LayerType type, bool inverse, float expectedLeft, float expectedRight)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        LBLayer layer = Layer(type);
        LBLayerFilter filter = new LBLayerFilter();
        filter.type = LBLayerFilter.LayerFilterType.Map;
        // Pixel 0 covers the landscape's left half (x < 100) and pixel 1 the right half.
        filter.map = new Texture2D(2, 1);
        filter.map.SetPixel(0, 0, Color.white);
        filter.map.SetPixel(1, 0, new Color(0f, 0f, 0f));
        filter.mapInverse = inverse;
        layer.filters.Add(filter);
        Generate(landscape, Perlin(LayerType.PerlinBase, 0.4f, 0.5f), layer);
        // The points at 50 and 150 are the centres of the four terrains, away from the seams where
        // the halves meet.
        Assert.Equal(expectedLeft, HeightAt(landscape, 50f, 50f), 1e-4f);
        Assert.Equal(expectedLeft, HeightAt(landscape, 50f, 150f), 1e-4f);
        Assert.Equal(expectedRight, HeightAt(landscape, 150f, 50f), 1e-4f);
        Assert.Equal(expectedRight, HeightAt(landscape, 150f, 150f), 1e-4f);
    }

    // A base rising along Z from 0 to 0.5 (an image ramp), then a map path 40 m wide along X at z = 100 (where the base is 0.25)
    // with height curve 0.5, min height 0.1 and height scale 0.5; at z = 87.5 the base is 0.21875, at z = 150 0.375
    [Theory]
    [InlineData(LayerTypeMode.Set, 0.3f)]
    [InlineData(LayerTypeMode.AddSubtract, 0.46875f)]
    [InlineData(LayerTypeMode.Flatten, 0.25f)]
    public void HeightmapFromLayers_MapPathLayer_ChangesTheHeightsInsideThePathByItsMode(LBLayer.LayerTypeMode mode, float expectedInside)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Generate(landscape, RampAndPath(mode));
        // The base is z / 200 × 0.5, so z = 87.5 gives 0.21875. The path spans z 80..120.
        // AddSubtract gives 0.21875 + 0.5 × 0.5 = 0.46875. Flatten takes 0.25, the base at the
        // path centre z = 100.
        Assert.Equal(expectedInside, HeightAt(landscape, 59.375f, 87.5f), 1e-4f);
        Assert.Equal(expectedInside, HeightAt(landscape, 140.625f, 87.5f), 1e-4f);
        // The points at z = 150 and z = 50 lie outside the path and keep the base (0.375 and
        // 0.125).
        Assert.Equal(0.375f, HeightAt(landscape, 59.375f, 150f), 1e-4f);
        Assert.Equal(0.125f, HeightAt(landscape, 140.625f, 50f), 1e-4f);
    }

    // The same on one terrain 100 m wide and 200 m long: the flattened path keeps the base's 0.25 at its centre (z = 100)
    [Fact]
    public void HeightmapFromLayers_FlattenPathOnALongTerrain_TakesItsHeightAtThePath()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 1);
        landscape.size = new Vector2(100f, 200f);
        TerrainData tData = landscape.GetComponentInChildren<Terrain>().terrainData;
        // The landscape size and the terrain size must both be set. Row 16 of 33 then lies at z =
        // 16 × 200 / 32 = 100, the path centre.
        tData.size = new Vector3(100f, 100f, 200f);
        Generate(landscape, RampAndPath(LayerTypeMode.Flatten));
        Assert.Equal(0.25f, tData.GetHeights(16, 16, 1, 1)[0, 0], 1e-4f);
    }

    // An image base rising along Z from 0 to 0.5, then a map path layer of the mode, 40 m wide along X at z = 100
    static LBLayer[] RampAndPath(LayerTypeMode mode)
    {
        float[] rows = new float[65];
        // 65 rows of k / 64 give greys from 0 to 1 in 64 steps; scale 0.5 gives heights 0..0.5.
        for (int k = 0; k < 65; k++) { rows[k] = k / 64f; }
        LBMapPath mapPath = new GameObject("Map Path").AddComponent<LBMapPath>();
        mapPath.lbPath.positionList = new List<Vector3> { new Vector3(0f, 0f, 100f), new Vector3(200f, 0f, 100f) };
        mapPath.lbPath.widthList = new List<float> { 40f, 40f };
        LBLayer pathLayer = new LBLayer();
        pathLayer.type = LayerType.MapPath;
        pathLayer.layerTypeMode = mode;
        pathLayer.lbMapPath = mapPath;
        pathLayer.mapPathHeightCurve = Constant(0.5f);
        pathLayer.minHeight = 0.1f;
        pathLayer.heightScale = 0.5f;
        return new LBLayer[] { Image(LayerType.ImageBase, Grey(1, rows), 0.5f), pathLayer };
    }

    [Fact]
    public void PerlinNoiseHeightmap_CurveModifiers_ApplyInTurnThenHeightScale()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 1);
        TerrainData tData = landscape.GetComponentInChildren<Terrain>().terrainData;
        List<AnimationCurve> curves = new List<AnimationCurve> { Constant(0.8f), AnimationCurve.Linear(0f, 0f, 1f, 0.5f) };
        // The curves apply in turn: the constant 0.8, then the linear 0..0.5, gives 0.4; × scale
        // 0.5 gives 0.2. The first curve being constant hides the noise.
        LBLandscapeTerrain.PerlinNoiseHeightmap(tData, Vector3.zero, 4, 500f, Vector2.zero, 2f, 0.5f, 0.3f, 1, curves, null, 0.5f);
        AssertAll(new[] { landscape.GetComponentInChildren<Terrain>() }, 0.2f);
    }

    [Fact]
    public void PerlinNoiseHeightmap_NoiseInversePowerAndFakeErosion_ReshapeTheNoiseAndTerrainsMeet()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
        // one octave of noise tiles 37 m wide from (5, 9), lacunarity 2, gain 0.5, identity curve, scale 1
        System.Func<Terrain, float, bool, FakeErosionType, float[,]> run = (terrain, power, inverse, erosion) =>
            LBLandscapeTerrain.PerlinNoiseHeightmap(terrain.terrainData, terrain.transform.position, 1, 37f, new Vector2(5f, 9f), power, 2f, 0.5f, false, inverse, (int)erosion, 0f, 1, AnimationCurve.Linear(0f, 0f, 1f, 1f), 1f).GetHeights(0, 0, 33, 33);
        // Terrain x1z0's column 0 is the same world line as terrain x0z0's column 32, so equal
        // values there prove the terrains meet.
        float[,] right = run(terrains[2], 1f, false, FakeErosionType.None);
        float[,] inversePower = run(terrains[0], 2f, true, FakeErosionType.None);
        float[,] eroded = run(terrains[0], 1f, false, FakeErosionType.FirstOctave);
        float[,] noise = run(terrains[0], 1f, false, FakeErosionType.None);
        AnimationCurve terraced = LBCurve.SetCurveFromPreset(LBCurve.CurvePreset.FiveTieredTerraced);
        for (int z = 0; z < 33; z++)
        {
            Assert.Equal(noise[z, 32], right[z, 0], 1e-4f);
            for (int x = 0; x < 33; x++)
            {
                // Inverse then power 2 turn noise n into (1 - n)².
                Assert.Equal((1f - noise[z, x]) * (1f - noise[z, x]), inversePower[z, x], 1e-4f);
                // one octave weighs 0.5: the terrace curve reshapes the octave's sample 2 x noise
                Assert.Equal(0.5f * terraced.Evaluate(2f * noise[z, x]), eroded[z, x], 1e-4f);
            }
        }
        // This guards against a flat result, which would meet the checks above trivially.
        Assert.NotEqual(noise[0, 0], noise[16, 16]);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void ImageBasedHeightmap_UniformGrey_GivesTheCurveOfGreyTimesScaleAndKeepsTheResolution(int interpolationSmoothing)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
        foreach (Terrain terrain in terrains)
        {
            // The curve doubles the grey: 0.6 → 1.2, × scale 0.5 = 0.6.
            LBLandscapeTerrain.ImageBasedHeightmap(terrain.terrainData, terrain.transform.position, landscape.size, Vector3.zero, Grey(16, 0.6f, 0.6f), 0.5f, AnimationCurve.Linear(0f, 0f, 1f, 2f), interpolationSmoothing);
            Assert.Equal(33, terrain.terrainData.heightmapResolution);
        }
        AssertAll(terrains, 0.6f);
    }

    // Terrain x0z0 of a 200 m landscape at 0.8: its corner (0, 0) is the landscape's corner, (32, 32) the landscape's centre.
    // The radial mask is 1 at the centre falling to 0 at the corners; the noise mask curve is 0.5
    [Theory]
    [InlineData(LBHeightMaskOperations.LBHeightMaskMethod.None, 0.8f, 0.8f)]
    [InlineData(LBHeightMaskOperations.LBHeightMaskMethod.RadialGradient, 0.8f, 0f)]
    [InlineData(LBHeightMaskOperations.LBHeightMaskMethod.Noise, 0.4f, 0.4f)]
    public void MaskedHeightmap_Mask_MultipliesTheHeights(LBHeightMaskOperations.LBHeightMaskMethod mode, float expectedCentre, float expectedCorner)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        TerrainData tData = landscape.GetComponentInChildren<Terrain>().terrainData;
        TestScene.SetFlat(tData, 0.8f);
        // With radial gradient, the curve is 1 at the landscape centre and 0 at its corner. With
        // noise, the constant mask curve 0.5 halves 0.8 to 0.4.
        LBLandscapeTerrain.MaskedHeightmap(tData, Vector3.zero, landscape.size, Vector3.zero, (int)mode, AnimationCurve.Linear(0f, 1f, 1f, 0f), 0f, 100f, Vector2.zero, Constant(0.5f));
        Assert.Equal(expectedCentre, tData.GetHeights(32, 32, 1, 1)[0, 0], 1e-4f);
        Assert.Equal(expectedCorner, tData.GetHeights(0, 0, 1, 1)[0, 0], 1e-4f);
    }

    // All terrains at 0.2 with a spike of 0.65 at (16, 16) of terrain x0z0
    static TerrainData Spike(LBLandscape landscape)
    {
        // Every terrain is flattened so that points sampled across the seams also read 0.2.
        foreach (Terrain terrain in landscape.GetComponentsInChildren<Terrain>()) { TestScene.SetFlat(terrain.terrainData, 0.2f); }
        TerrainData tData = landscape.GetComponentInChildren<Terrain>().terrainData;
        tData.SetHeights(16, 16, new float[,] { { 0.65f } });
        return tData;
    }

    [Fact]
    public void SmoothHeightmapFromLayers_ImageLayer_AveragesEachPointWithItsNeighbours()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        TerrainData tData = Spike(landscape);
        LBLayer layer = Image(LayerType.ImageBase, Grey(4, 0.5f), 1f);
        layer.detailSmoothRate = 0.1f;
        LBLandscapeTerrain.SmoothHeightmapFromLayers(landscape, tData, Vector3.zero, new List<LBLayer> { layer });
        // smoothing rate 0.1 averages 3x3 points; the first point reached that sees the spike is (15, 15)
        Assert.Equal((8 * 0.2f + 0.65f) / 9f, tData.GetHeights(15, 15, 1, 1)[0, 0], 1e-4f);
        // The spike point is averaged after its neighbours are already smoothed, so it falls from
        // 0.65 to under 0.3.
        Assert.True(tData.GetHeights(16, 16, 1, 1)[0, 0] < 0.3f);
        // (28, 5) is far from the spike, and its 3x3 neighbourhood is all 0.2.
        Assert.Equal(0.2f, tData.GetHeights(28, 5, 1, 1)[0, 0], 1e-4f);
    }

    [Fact]
    public void SmoothHeightmapFromLayers_NullLandscapeTerrainDataOrLayers_LeaveTheTerrainAsItWas()
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        TerrainData tData = Spike(landscape);
        LBLayer layer = Image(LayerType.ImageBase, Grey(4, 0.5f), 1f);
        layer.detailSmoothRate = 0.1f;
        // Null landscape and null layers return the given TerrainData; null TerrainData returns
        // null. None of these smooths, so the spike keeps 0.65.
        Assert.Same(tData, LBLandscapeTerrain.SmoothHeightmapFromLayers(null, tData, Vector3.zero, new List<LBLayer> { layer }));
        Assert.Null(LBLandscapeTerrain.SmoothHeightmapFromLayers(landscape, null, Vector3.zero, new List<LBLayer> { layer }));
        Assert.Same(tData, LBLandscapeTerrain.SmoothHeightmapFromLayers(landscape, tData, Vector3.zero, null));
        Assert.Equal(0.65f, tData.GetHeights(16, 16, 1, 1)[0, 0], 1e-4f);
    }

    [Theory]
    [InlineData("disabled", false)]
    [InlineData("perlin", false)]
    [InlineData("whiteMap", true)]
    [InlineData("blackMap", false)]
    public void SmoothHeightmapFromLayers_SmoothsEnabledImageLayersAndWhereAMapFilterMatchesWhite(string kind, bool smoothed)
    {
        LBLandscape landscape = TestScene.CreateLandscape("L", Vector3.zero, 2);
        TerrainData tData = Spike(landscape);
        // The disabled case uses an image layer, which would otherwise smooth, so only isDisabled
        // stops it. The other cases use a Perlin layer, which smooths only through a white map
        // filter.
        LBLayer layer = kind == "disabled" ? Image(LayerType.ImageBase, Grey(4, 0.5f), 1f) : Perlin(LayerType.PerlinBase, 0.5f, 0.5f);
        layer.detailSmoothRate = 0.1f;
        layer.isDisabled = kind == "disabled";
        if (kind.EndsWith("Map"))
        {
            LBLayerFilter filter = new LBLayerFilter();
            filter.type = LBLayerFilter.LayerFilterType.Map;
            filter.map = Grey(2, kind == "whiteMap" ? 1f : 0f, kind == "whiteMap" ? 1f : 0f);
            filter.smoothRate = 0.1f;
            layer.filters.Add(filter);
        }
        LBLandscapeTerrain.SmoothHeightmapFromLayers(landscape, tData, Vector3.zero, new List<LBLayer> { layer });
        Assert.Equal(smoothed, tData.GetHeights(16, 16, 1, 1)[0, 0] < 0.3f);
        Assert.Equal(0.2f, tData.GetHeights(28, 5, 1, 1)[0, 0], 1e-4f);
    }
}
