using UnityEngine;

/// <summary>
/// Settings of an image modifier (landform) applied to the terrain heights
/// </summary>
[System.Serializable]
public class LBModifierImage
{
    /// <summary>Edge blending: the share (0-1) of the selection (and of the image's greyscale range for landforms) that blends</summary>
    public float blendRate = 0.5f;
    /// <summary>Add noise to the image heights: noise tile size (metres), octaves, ridged and height scale</summary>
    public bool useNoise = false;
    /// <summary>
    /// These values only describe the noise. useNoise says whether it is added.
    /// </summary>
    public float noiseTileSize = 100f;
    public int noiseOctaves = 3;
    public bool noiseRidged = false;
    /// <summary>
    /// The default 0.05 is one twentieth of the normalised 0-1 height range.
    /// </summary>
    public float noiseHeightScale = 0.05f;
    /// <summary>Height offset (normalised 0-1) added to a landform</summary>
    public float heightOffset = 0f;
    /// <summary>Landforms of the Valleys and Lakes categories are cut into the terrain</summary>
    public LBModifierOperations.ModifierLandformCategory modifierLandformCategory = LBModifierOperations.ModifierLandformCategory.Hills;
    /// <summary>The lowest (x) and highest (y) greyscale of the image</summary>
    public Vector2 ImageGrayscaleMinMax { get; set; } = new Vector2(0f, 1f);

    /// <summary>The image's greyscale range, ImageGrayscaleMinMax.y - ImageGrayscaleMinMax.x</summary>
    public float imageGrayscaleRange { get { return ImageGrayscaleMinMax.y - ImageGrayscaleMinMax.x; } }
}
