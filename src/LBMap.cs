using UnityEngine;

/// <summary>
/// A map texture covering the whole landscape, whose pixels are matched against a map colour
/// with a tolerance 0-255 per colour channel (or advanced per-channel tolerances and weights).
/// Also holds the XZ-plane geometry helpers used by map paths.
/// </summary>
public class LBMap
{
    /// <summary>The map texture (may be null)</summary>
    public Texture2D map;
    /// <summary>The colour the map pixels are matched against</summary>
    public Color mapColour;
    /// <summary>Tolerance 0-255 of each of the red, green and blue channels</summary>
    public int tolerance;
    /// <summary>Invert the result of the colour match</summary>
    public bool inverse;
    /// <summary>Use the per-channel tolerances (call UpdateColourMatchRange after changing them)</summary>
    public bool useAdvancedTolerance;
    /// <summary>Advanced tolerance 0-255 of the red channel</summary>
    public int toleranceRed;
    /// <summary>Advanced tolerance 0-255 of the green channel</summary>
    public int toleranceGreen;
    /// <summary>Advanced tolerance 0-255 of the blue channel</summary>
    public int toleranceBlue;
    /// <summary>Advanced tolerance 0-255 of the alpha channel</summary>
    public int toleranceAlpha;
    /// <summary>Weight of the red channel in the weighted averages</summary>
    public float mapWeightRed = 1f;
    /// <summary>Weight of the green channel in the weighted averages</summary>
    public float mapWeightGreen = 1f;
    /// <summary>Weight of the blue channel in the weighted averages</summary>
    public float mapWeightBlue = 1f;
    /// <summary>Weight of the alpha channel in the weighted averages</summary>
    public float mapWeightAlpha = 1f;
    /// <summary>Curve that turns a normalised colour match (0-1) into an influence (0-1)</summary>
    public AnimationCurve toleranceBlendCurve;

    // Lowest and highest matching colour of the advanced tolerance (from UpdateColourMatchRange)
    private Color32 colourMatchMin;
    private Color32 colourMatchMax;
    // The last pixel checked and its absolute difference (0-255) from the colour in each channel (r, g, b, a)
    private Color32 pixelColour;
    /// <summary>
    /// Holds the differences from whatever colour the last read compared with. After
    /// GetPixelColourVariationNormalised with another colour, this is not mapColour.
    /// </summary>
    private int[] pixelVariation = new int[4];

    /// <summary>
    /// Create a map of the texture map (may be null) matching colour with the tolerance (0-255)
    /// </summary>
    public LBMap(Texture2D map, Color colour, int tolerance)
    {
        this.map = map;
        this.mapColour = colour;
        // The advanced tolerances and colourMatchMin/Max keep their defaults here, so call
        // UpdateColourMatchRange before advanced matching.
        this.tolerance = tolerance;
    }

    /// <summary>
    /// Recompute the range of matching colours from mapColour and the advanced per-channel tolerances
    /// </summary>
    public void UpdateColourMatchRange()
    {
        // Converted to Color32 so the bounds are in the same 0-255 units as the tolerances.
        Color32 colour = mapColour;
        // Clamped before the byte cast. Otherwise red 10 with tolerance 20 gives -10 and wraps to
        // 246.
        colourMatchMin = new Color32((byte)Mathf.Max(colour.r - toleranceRed, 0), (byte)Mathf.Max(colour.g - toleranceGreen, 0), (byte)Mathf.Max(colour.b - toleranceBlue, 0), (byte)Mathf.Max(colour.a - toleranceAlpha, 0));
        // Likewise 250 + 20 clamps to 255 instead of wrapping to 14.
        colourMatchMax = new Color32((byte)Mathf.Min(colour.r + toleranceRed, 255), (byte)Mathf.Min(colour.g + toleranceGreen, 255), (byte)Mathf.Min(colour.b + toleranceBlue, 255), (byte)Mathf.Min(colour.a + toleranceAlpha, 255));
    }

    /// <summary>
    /// Get the map pixel under a point of a terrain. The terrain fractions (0-1) are along its Z and X axes;
    /// the terrain's start and end along X and Z are fractions (0-1) of the landscape.
    /// </summary>
    public LBMapPoint GetMapPositionFromTerrainPosition(float terrainPercentZ, float terrainPercentX, float terrainStartX, float terrainEndX, float terrainStartZ, float terrainEndZ)
    {
        // The width - 1 factor maps fraction 1 to the last pixel. For a terrain spanning X 0.5-1,
        // terrainPercentX 0.5 on a 1024-wide map gives 0.75 * 1023 = 767.25, so x = 767. Z becomes
        // the map's y.
        return new LBMapPoint(Mathf.RoundToInt((terrainStartX + (terrainEndX - terrainStartX) * terrainPercentX) * (map.width - 1)),
                              Mathf.RoundToInt((terrainStartZ + (terrainEndZ - terrainStartZ) * terrainPercentZ) * (map.height - 1)));
    }

    /// <summary>
    /// Is the map pixel at x, y within tolerance of mapColour? Remembers the pixel for the variation methods.
    /// </summary>
    /// <param name="isAdvancedTolerance">Use the advanced per-channel tolerances instead of tolerance</param>
    /// <param name="applyInverse">Invert the result when inverse is set</param>
    public bool IsMapPixelMatchToMapColour(int x, int y, bool isAdvancedTolerance, bool applyInverse)
    {
        // Always compared with mapColour, so pixelVariation is refreshed in advanced mode too.
        ReadPixel(x, y, mapColour);
        bool isMatch;
        if (isAdvancedTolerance)
        {
            // Bounds are inclusive, and unlike the simple tolerance, alpha is tested.
            isMatch = pixelColour.r >= colourMatchMin.r && pixelColour.r <= colourMatchMax.r && pixelColour.g >= colourMatchMin.g && pixelColour.g <= colourMatchMax.g &&
                      pixelColour.b >= colourMatchMin.b && pixelColour.b <= colourMatchMax.b && pixelColour.a >= colourMatchMin.a && pixelColour.a <= colourMatchMax.a;
        }
        else
        {
            // Alpha is ignored here.
            isMatch = pixelVariation[0] <= tolerance && pixelVariation[1] <= tolerance && pixelVariation[2] <= tolerance;
        }
        return (applyInverse && inverse) ? !isMatch : isMatch;
    }

    /// <summary>
    /// Is the last pixel checked exactly mapColour (all four channels)?
    /// </summary>
    /// <param name="applyInverse">Invert the result when inverse is set</param>
    public bool IsPixelColourExactMatch(bool applyInverse)
    {
        // Tests alpha as well, and relies on the pixel from the previous read.
        bool isMatch = pixelVariation[0] == 0 && pixelVariation[1] == 0 && pixelVariation[2] == 0 && pixelVariation[3] == 0;
        return (applyInverse && inverse) ? !isMatch : isMatch;
    }

    /// <summary>
    /// How far the map pixel at x, y is from the colour: 0 for the same colour, rising to 1 where the
    /// largest red, green or blue difference reaches the tolerance (1 beyond it too).
    /// </summary>
    /// <param name="colour">The colour to compare with; Color.clear for mapColour</param>
    public float GetPixelColourVariationNormalised(int x, int y, Color colour)
    {
        // Color.clear stands for mapColour, so transparent black itself cannot be compared with.
        ReadPixel(x, y, colour == Color.clear ? mapColour : colour);
        int maxVariation = Mathf.Max(pixelVariation[0], Mathf.Max(pixelVariation[1], pixelVariation[2]));
        // Tolerance 20 with largest difference 5 gives 0.25. With tolerance 0, any difference
        // divides by zero to infinity and clamps to 1.
        return maxVariation == 0 ? 0f : Mathf.Min(1f, (float)maxVariation / tolerance);
    }

    /// <summary>
    /// The average difference (0-255) between the channels of the last pixel checked and mapColour
    /// </summary>
    /// <param name="includeAlpha">Average the alpha channel too, else red, green and blue only</param>
    public float GetPixelColourAvgVariation(bool includeAlpha)
    {
        int sum = pixelVariation[0] + pixelVariation[1] + pixelVariation[2];
        // Float divisors keep the fraction: a sum of 10 over three channels is 3.33, not 3.
        return includeAlpha ? (sum + pixelVariation[3]) / 4f : sum / 3f;
    }

    /// <summary>
    /// The weighted average (by the map weights) of the channel differences of the last pixel checked, normalised to 0-1
    /// </summary>
    public float GetPixelColourVariationNormalisedWeightedAvg()
    {
        // With all weights 1, differences 51, 0, 0, 0 give 51 / (255 * 4) = 0.05.
        return (pixelVariation[0] * mapWeightRed + pixelVariation[1] * mapWeightGreen + pixelVariation[2] * mapWeightBlue + pixelVariation[3] * mapWeightAlpha) / (255f * GetWeightSum());
    }

    /// <summary>
    /// The weighted average (by the map weights) of the advanced tolerances (0-255)
    /// </summary>
    public float GetToleranceWeightedAvg()
    {
        // Tolerances 20, 20, 20, 0 with weights 1 average to 15.
        return (toleranceRed * mapWeightRed + toleranceGreen * mapWeightGreen + toleranceBlue * mapWeightBlue + toleranceAlpha * mapWeightAlpha) / GetWeightSum();
    }

    /// <summary>
    /// Index of the point closest to position in the XZ plane
    /// </summary>
    public static int FindClosestPoint(Vector3[] points, Vector3 position)
    {
        // An empty array still returns 0, so at least one point is required. Strict < keeps the
        // first of equally close points.
        int closestIndex = 0;
        for (int i = 1; i < points.Length; i++)
        {
            if (PlanarSquareDistance(points[i], position) < PlanarSquareDistance(points[closestIndex], position)) { closestIndex = i; }
        }
        return closestIndex;
    }

    /// <summary>
    /// Of the two neighbours of points[index], the index of the one closest to position in the XZ plane
    /// (the only neighbour at either end of the array)
    /// </summary>
    public static int FindClosestConsecutivePoint(Vector3[] points, Vector3 position, int index)
    {
        // Needs at least two points. On a tie the earlier neighbour wins.
        if (index == 0) { return 1; }
        if (index == points.Length - 1) { return index - 1; }
        return PlanarSquareDistance(points[index - 1], position) <= PlanarSquareDistance(points[index + 1], position) ? index - 1 : index + 1;
    }

    /// <summary>
    /// Is point inside the quad, in the XZ plane? The quad runs along one side from left1 to left2
    /// and along the other side from right1 to right2.
    /// </summary>
    public static bool IsInQuad(Vector3 left1, Vector3 left2, Vector3 right1, Vector3 right2, Vector3 point)
    {
        // This order walks around the quad. Listing right1 before right2 would make crossing
        // edges.
        Vector3[] corners = { left1, left2, right2, right1 };
        bool isInside = false;
        // j trails i, so the pass also tests the closing edge from corner 3 back to 0.
        for (int i = 0, j = 3; i < 4; j = i++)
        {
            // Even-odd test along +X. The z straddle check guarantees the two corners differ in z,
            // so the division is never by zero.
            if ((corners[i].z > point.z) != (corners[j].z > point.z) &&
                point.x < (corners[j].x - corners[i].x) * (point.z - corners[i].z) / (corners[j].z - corners[i].z) + corners[i].x)
            {
                // An odd number of crossings means inside. Points exactly on an edge may fall
                // either way.
                isInside = !isInside;
            }
        }
        return isInside;
    }

    /// <summary>
    /// Square of the distance between a and b in the XZ plane
    /// </summary>
    public static float PlanarSquareDistance(Vector3 a, Vector3 b)
    {
        return (a.x - b.x) * (a.x - b.x) + (a.z - b.z) * (a.z - b.z);
    }

    /// <summary>
    /// Square of the distance from point to the line through sideStart and sideEnd, in the XZ plane
    /// </summary>
    public static float SquareDistanceToSide(Vector3 sideStart, Vector3 sideEnd, Vector3 point)
    {
        float sideX = sideEnd.x - sideStart.x;
        float sideZ = sideEnd.z - sideStart.z;
        float sideSquareLength = sideX * sideX + sideZ * sideZ;
        if (sideSquareLength == 0f) { return PlanarSquareDistance(sideStart, point); }
        // The cross product equals side length times distance. Side (0,0)-(10,0) and point (3,4)
        // give 40² / 100 = 16, i.e. distance 4. This is the infinite line, not the segment.
        float cross = sideX * (point.z - sideStart.z) - sideZ * (point.x - sideStart.x);
        return cross * cross / sideSquareLength;
    }

    // Read the map pixel at x, y and its channel differences from colour
    private void ReadPixel(int x, int y, Color colour)
    {
        Color32 compareColour = colour;
        // The texture must be readable. Coordinates outside it follow its wrap mode.
        pixelColour = map.GetPixel(x, y);
        // Byte channels promote to int before subtracting, so differences are 0-255 without
        // wrapping.
        pixelVariation[0] = Mathf.Abs(pixelColour.r - compareColour.r);
        pixelVariation[1] = Mathf.Abs(pixelColour.g - compareColour.g);
        pixelVariation[2] = Mathf.Abs(pixelColour.b - compareColour.b);
        pixelVariation[3] = Mathf.Abs(pixelColour.a - compareColour.a);
    }

    private float GetWeightSum()
    {
        // Divisor of both weighted averages. A zero sum yields infinity or NaN, not an exception.
        return mapWeightRed + mapWeightGreen + mapWeightBlue + mapWeightAlpha;
    }
}
