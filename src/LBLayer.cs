using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A heightmap layer of a landscape: Perlin noise, a greyscale image or a map path, with its filters
/// </summary>
[System.Serializable]
public class LBLayer
{
    /// <summary>The kind of layer; the number is LayerTypeInt</summary>
    public enum LayerType
    {
        /// <summary>
        /// Unity stores enum fields by their number, so renumbering these changes what saved layers
        /// load as. LayerTypeInt returns the same numbers.
        /// </summary>
        PerlinBase = 0, PerlinAdditive = 1, PerlinSubtractive = 2, PerlinDetail = 3,
        ImageBase = 4, ImageAdditive = 5, ImageSubtractive = 6, ImageDetail = 7,
        /// <summary>
        /// 20 stands apart from 0-7, so a LayerTypeInt below 8 is always a noise or image layer.
        /// </summary>
        MapPath = 20
    }

    /// <summary>How a map path layer changes the heights: set them, add/subtract, or flatten along the path</summary>
    public enum LayerTypeMode { Set, AddSubtract, Flatten }

    /// <summary>To which octaves of the noise the fake erosion curve is applied</summary>
    public enum FakeErosionType { None, FirstOctave, AllOctaves }

    /// <summary>The kind of layer</summary>
    public LayerType type = LayerType.PerlinBase;
    /// <summary>The mode of a map path layer</summary>
    public LayerTypeMode layerTypeMode = LayerTypeMode.Set;
    /// <summary>A disabled layer is skipped</summary>
    public bool isDisabled = false;

    /// <summary>Noise: size (metres) of one noise tile, offsets, octaves, lacunarity, gain and warping</summary>
    public float noiseTileSize = 5000f;
    public float noiseOffsetX = 0f;
    public float noiseOffsetZ = 0f;
    public int octaves = 5;
    /// <summary>
    /// Each octave has lacunarity times the previous frequency and gain times its amplitude. With 5
    /// octaves at 2 and 0.5, the amplitudes are 1, 0.5, 0.25, 0.125 and 0.0625.
    /// </summary>
    public float lacunarity = 2f;
    public float gain = 0.5f;
    public float warpAmount = 0f;
    public int warpOctaves = 1;
    /// <summary>Detail layers: the noise is sampled this many times finer and its heights divided by it</summary>
    public float downscaling = 1f;
    /// <summary>Curves applied to each octave of the noise (one per octave)</summary>
    public List<AnimationCurve> perOctaveCurveModifiers = new List<AnimationCurve>();
    /// <summary>Curves applied in turn to the noise result</summary>
    public List<AnimationCurve> outputCurveModifiers = new List<AnimationCurve>();

    /// <summary>Height scale (normalised 0-1) of the layer; for map paths the highest height</summary>
    public float heightScale = 1f;
    /// <summary>Lowest height (normalised 0-1) of a map path layer in Set mode</summary>
    public float minHeight = 0f;
    /// <summary>Additive and subtractive layers: curve and amount</summary>
    public AnimationCurve additiveCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    /// <summary>
    /// Amounts take effect only on additive and subtractive layers. Base and detail layers ignore
    /// them.
    /// </summary>
    public float additiveAmount = 0.5f;
    public AnimationCurve subtractiveCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float subtractiveAmount = 0.5f;
    /// <summary>Additive and subtractive layers: take the heights below out of the layer's heights</summary>
    public bool removeBaseNoise = false;

    /// <summary>Restrict the layer to areaRect (landscape-relative metres), blending at its sides by areaBlendRate (0-1)</summary>
    public bool restrictArea = false;
    /// <summary>
    /// The default covers the first 1000 m along X and Z from the landscape's corner. It only
    /// applies when restrictArea is set.
    /// </summary>
    public Rect areaRect = new Rect(0f, 0f, 1000f, 1000f);
    public float areaBlendRate = 0.5f;

    /// <summary>Image layers: the greyscale heightmap image, or processingImage when imageRepairHoles is set</summary>
    public Texture2D heightmapImage;
    /// <summary>
    /// Read instead of heightmapImage only when imageRepairHoles is set, so it must be filled
    /// before such a layer is used.
    /// </summary>
    public Texture2D processingImage;
    public bool imageRepairHoles = false;
    /// <summary>Image layers: stretch the image's greyscale range to 0-1</summary>
    public bool normaliseImage = false;
    public float imageHeightScale = 1f;
    public List<AnimationCurve> imageCurveModifiers = new List<AnimationCurve>();
    /// <summary>Image layers: 0 for none, else the factor by which the heightmap is resampled to smooth the image</summary>
    public int interpolationSmoothing = 0;
    /// <summary>Image and map path layers: smoothing rate (0-1) applied after the layers</summary>
    public float detailSmoothRate = 0f;

    /// <summary>Height, inclination and map filters</summary>
    public List<LBLayerFilter> filters = new List<LBLayerFilter>();

    /// <summary>Map path layers: the scene map path whose path is copied to lbPath, or the path itself</summary>
    public LBMapPath lbMapPath;
    /// <summary>
    /// Created here so a map path layer always has a path to copy the scene map path into, even
    /// before lbMapPath is assigned.
    /// </summary>
    public LBPath lbPath = new LBPath();
    /// <summary>Map path layers: height across the path, from its left edge (0) to its right edge (1)</summary>
    public AnimationCurve mapPathHeightCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
    /// <summary>Map path layers: blend over the edge blend width, from the edge (0) inwards (1)</summary>
    public AnimationCurve mapPathBlendCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    /// <summary>Map path layers in AddSubtract mode: subtract instead of add</summary>
    public bool mapPathAddInvert = false;

    /// <summary>
    /// The layer type as a number: 0-3 Perlin base/additive/subtractive/detail, 4-7 image base/additive/subtractive/detail, 20 map path
    /// </summary>
    public int LayerTypeInt { get { return (int)type; } }
}
