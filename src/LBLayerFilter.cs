using UnityEngine;

/// <summary>
/// A filter of a heightmap layer: by the height below, the inclination or a map colour
/// </summary>
[System.Serializable]
public class LBLayerFilter
{
    /// <summary>What the filter tests</summary>
    public enum LayerFilterType { Height, Inclination, Map }

    /// <summary>What the filter tests</summary>
    public LayerFilterType type = LayerFilterType.Height;
    /// <summary>Height filter: range (normalised 0-1) and the weight curve over it</summary>
    public float minHeight = 0f;
    /// <summary>
    /// The default range 0-1 spans every normalised height, so a new filter only weights by
    /// heightCurve.
    /// </summary>
    public float maxHeight = 1f;
    public AnimationCurve heightCurve = LBCurve.SetCurveFromPreset(LBCurve.FilterCurvePreset.WideRange);
    /// <summary>Inclination filter: range (degrees) and the weight curve over it</summary>
    public float minInclination = 0f;
    /// <summary>
    /// 0-90 degrees spans flat ground to vertical, so a new filter rejects no slope by range.
    /// </summary>
    public float maxInclination = 90f;
    public AnimationCurve inclinationCurve = LBCurve.SetCurveFromPreset(LBCurve.FilterCurvePreset.WideRange);
    /// <summary>Map filter: the map, the colour to match, the tolerance (0-255) and inverse</summary>
    public Texture2D map;
    public Color mapColour = Color.white;
    /// <summary>
    /// A channel may differ by up to 20 of 255, about 8%, and still match.
    /// </summary>
    public int mapTolerance = 20;
    public bool mapInverse = false;
    /// <summary>Map filter: weight by closeness to the map colour (0 no match, 1 exact match)</summary>
    public AnimationCurve mapToleranceBlendCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    /// <summary>Map filter: smoothing rate (0-1) applied where the map matches</summary>
    public float smoothRate = 0f;
}
