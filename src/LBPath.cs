using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path through a list of points, each with its width, sampled along a Catmull-Rom spline
/// </summary>
[System.Serializable]
public class LBPath
{
    /// <summary>An edge of the path, looking along it from its first point</summary>
    public enum PositionType { Left, Right }

    /// <summary>The points (world space) the path passes through</summary>
    public List<Vector3> positionList = new List<Vector3>();
    /// <summary>The width (metres) of the path at each point of positionList</summary>
    public List<float> widthList = new List<float>();
    /// <summary>Distance (metres) between the points sampled along the spline</summary>
    private const float pathResolution = 2f;
    /// <summary>Width (metres) over which the path blends into the terrain at its edges</summary>
    public float edgeBlendWidth = 0f;
    /// <summary>Blend the path into the terrain at its first and at its last point</summary>
    public bool blendStart = false;
    public bool blendEnd = false;
    /// <summary>The path goes on from its last point back to its first</summary>
    public bool closedCircuit = false;

    /// <summary>Distance along the path from the first point to each point of positionList (then back to the first on a closed circuit)</summary>
    private float[] cachedPathPointDistances;
    /// <summary>The points sampled along the centre of the path (on a closed circuit the last repeats the first)</summary>
    public Vector3[] cachedCentreSplinePoints;
    /// <summary>The width of the path at each of cachedCentreSplinePoints</summary>
    private float[] cachedCentreSplineWidths;

    /// <summary>
    /// Fill cachedPathPointDistances from positionList
    /// </summary>
    public void CachePathPointDistances()
    {
        // A closed circuit has one more segment, from the last point back to the first. For
        // example, 4 points give 3 open segments or 4 closed ones. Max keeps an empty list at 0
        // segments.
        int numSegments = Mathf.Max(closedCircuit ? positionList.Count : positionList.Count - 1, 0);
        // Entry 0 stays 0, the start of the path. The array always has at least one entry.
        cachedPathPointDistances = new float[numSegments + 1];
        for (int i = 0; i < numSegments; i++)
        {
            // The modulo wraps only on a closed circuit's final segment, back to point 0.
            cachedPathPointDistances[i + 1] = cachedPathPointDistances[i] + Vector3.Distance(positionList[i], positionList[(i + 1) % positionList.Count]);
        }
    }

    /// <summary>
    /// Fill cachedCentreSplinePoints and cachedCentreSplineWidths by sampling the spline through positionList
    /// about every pathResolution metres. Call CachePathPointDistances first.
    /// </summary>
    public void CacheSplinePointDistances()
    {
        int n = positionList.Count;
        List<Vector3> points = new List<Vector3>();
        List<float> widths = new List<float>();
        // The first point is added once. Each segment then adds points for t above 0 up to 1, so
        // the points segments share are not repeated.
        if (n > 0)
        {
            points.Add(positionList[0]);
            widths.Add(widthList[0]);
        }
        // This needs CachePathPointDistances for the current positionList, and a widthList at
        // least as long. A null distance array throws here.
        for (int i = 0; i < cachedPathPointDistances.Length - 1; i++)
        {
            // Open paths repeat the end points as outer control points. Closed circuits wrap
            // round.
            Vector3 p0 = positionList[closedCircuit ? (i + n - 1) % n : Mathf.Max(i - 1, 0)];
            Vector3 p1 = positionList[i];
            Vector3 p2 = positionList[(i + 1) % n];
            Vector3 p3 = positionList[closedCircuit ? (i + 2) % n : Mathf.Min(i + 2, n - 1)];
            // Each segment gets at least one sample, about every pathResolution metres of
            // straight-line distance. For example, a 5 m segment gets ceil(5/2) = 3 samples, at t
            // = 1/3, 2/3 and 1.
            int samples = Mathf.Max(1, Mathf.CeilToInt((cachedPathPointDistances[i + 1] - cachedPathPointDistances[i]) / pathResolution));
            for (int s = 1; s <= samples; s++)
            {
                float t = s / (float)samples;
                // This is the uniform Catmull-Rom curve. At t = 1 it gives p2 exactly, so the path
                // passes through every point.
                points.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t)));
                // Width changes linearly in t between the two points' widths.
                widths.Add(Mathf.Lerp(widthList[i], widthList[(i + 1) % n], t));
            }
        }
        cachedCentreSplinePoints = points.ToArray();
        cachedCentreSplineWidths = widths.ToArray();
    }

    /// <summary>
    /// One point on the left or right edge of the path for each of cachedCentreSplinePoints, half the path width
    /// from it across the path in the XZ plane. Unless useCachedPoints, the spline is cached again first.
    /// Returns null when there are no cached points.
    /// </summary>
    public Vector3[] GetSplinePathEdgePoints(PositionType positionType, bool useCachedPoints, bool showErrors)
    {
        // This recaches in the order the spline needs: distances first, then spline points.
        if (!useCachedPoints)
        {
            CachePathPointDistances();
            CacheSplinePointDistances();
        }
        if (cachedCentreSplinePoints == null)
        {
            if (showErrors) { Debug.LogWarning("LBPath.GetSplinePathEdgePoints - the spline points have not been cached"); }
            return null;
        }
        int count = cachedCentreSplinePoints.Length;
        // At the ends of a loop, the neighbours are taken across the seam and the repeated first
        // point is skipped.
        bool isLoop = closedCircuit && count > 2;
        Vector3[] edgePoints = new Vector3[count];
        for (int i = 0; i < count; i++)
        {
            // direction of the path from the points either side (a closed circuit's last point repeats its first)
            Vector3 direction = cachedCentreSplinePoints[i < count - 1 ? i + 1 : (isLoop ? 1 : i)]
                - cachedCentreSplinePoints[i > 0 ? i - 1 : (isLoop ? count - 2 : i)];
            // Turning (x, z) into (-z, x) gives the horizontal left of the direction of travel,
            // with y dropped so slopes do not tilt the offset. A zero direction, as with duplicate
            // points, normalises to zero and leaves the edge point on the centre.
            Vector3 leftOfPath = new Vector3(-direction.z, 0f, direction.x).normalized;
            // Right uses -0.5, which puts it half the width the other side.
            edgePoints[i] = cachedCentreSplinePoints[i] + leftOfPath * (cachedCentreSplineWidths[i] * (positionType == PositionType.Left ? 0.5f : -0.5f));
        }
        return edgePoints;
    }

    /// <summary>
    /// The width of the path at the cached centre spline point of that index
    /// </summary>
    public float GetWidthOnSpline(int index)
    {
        // The index counts cachedCentreSplinePoints and is valid only after
        // CacheSplinePointDistances.
        return cachedCentreSplineWidths[index];
    }
}
