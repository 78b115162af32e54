using UnityEngine;

/// <summary>
/// Preset animation curves over 0 to 1
/// </summary>
public static class LBCurve
{
    /// <summary>Curves that reshape a value 0 to 1</summary>
    public enum CurvePreset { PowerOfFour, FiveTieredTerraced }

    /// <summary>Curves that weigh a value normalised within a filter's range (0 to 1)</summary>
    public enum FilterCurvePreset { WideRange }

    /// <summary>
    /// PowerOfFour: y = x^4. FiveTieredTerraced: five flat tiers (0, 0.25, 0.5, 0.75, 1) joined by smooth steps
    /// </summary>
    public static AnimationCurve SetCurveFromPreset(CurvePreset curvePreset)
    {
        AnimationCurve curve = new AnimationCurve();
        for (int k = 0; k <= 4; k++)
        {
            if (curvePreset == CurvePreset.PowerOfFour)
            {
                float t = k / 4f;
                // The tangents equal the slope 4t³, so the curve follows x^4 between keys; at t
                // 0.5 the value is 0.0625 and the slope is 0.5.
                curve.AddKey(new Keyframe(t, t * t * t * t, 4f * t * t * t, 4f * t * t * t));
            }
            else
            {
                // Tier k holds k * 0.25 flat from k * 0.2 + 0.05 to k * 0.2 + 0.15; tier 2 holds
                // 0.5 from 0.45 to 0.55. The first tier starts at 0 and the last ends at 1.
                curve.AddKey(new Keyframe(k == 0 ? 0f : k * 0.2f + 0.05f, k * 0.25f, 0f, 0f));
                curve.AddKey(new Keyframe(k == 4 ? 1f : k * 0.2f + 0.15f, k * 0.25f, 0f, 0f));
            }
        }
        return curve;
    }

    /// <summary>
    /// WideRange: 0 at both ends of the range, rising smoothly to 1 over the first and last tenth, 1 in between
    /// </summary>
    public static AnimationCurve SetCurveFromPreset(FilterCurvePreset filterCurvePreset)
    {
        // Zero tangents ease each end of both ramps.
        return new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(0.1f, 1f, 0f, 0f), new Keyframe(0.9f, 1f, 0f, 0f), new Keyframe(1f, 0f, 0f, 0f));
    }
}
