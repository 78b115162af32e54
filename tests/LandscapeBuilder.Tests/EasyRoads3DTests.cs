/*
 * Checks that LBIntegration reads EasyRoads3D roads into LBRoad data and spline point arrays. The
 * constructor fills the static road list with two straight roads whose lengths and points are easy
 * to trace, and Dispose empties it after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasyRoads3Dv3;
using UnityEngine;
using Xunit;

/// <summary>
/// The EasyRoads3D jobs of LBIntegration, on roads put into the road network
/// </summary>
public class EasyRoads3DTests : IDisposable
{
    /// <summary>
    /// "Main Road": ten centre points 10 m apart along world X (point i at x = 10i), 6 m wide; "Track": 50 m long, 3 m wide
    /// </summary>
    public EasyRoads3DTests()
    {
        Vector3[] points = new Vector3[10];
        for (int i = 0; i < points.Length; i++) { points[i] = new Vector3(10f * i, 0f, 0f); }
        // The road list is static, so it is emptied before filling.
        ERRoadNetwork.roads.Clear();
        ERRoadNetwork.roads.Add(new ERRoad("Main Road", 6f, points));
        ERRoadNetwork.roads.Add(new ERRoad("Track", 3f, new Vector3[] { Vector3.zero, new Vector3(30f, 0f, 40f) }));
    }

    /// <summary>
    /// Empties the static list so its roads are not left behind after each test.
    /// </summary>
    public void Dispose() { ERRoadNetwork.roads.Clear(); }

    [Fact]
    public void GetERRoadList_ListsTheRoadsOfTheNetwork()
    {
        Assert.True(LBIntegration.isEasyRoads3DInstalled());
        List<LBRoad> roads = LBIntegration.GetERRoadList();
        Assert.Equal(new[] { "Main Road", "Track" }, roads.Select(road => road.roadName));
        // Main Road has 9 gaps of 10 m, giving 90; Track runs 30 by 40, giving 50.
        Assert.Equal(new[] { 90f, 50f }, roads.Select(road => road.roadLength));
        Assert.Equal(new[] { 6f, 3f }, roads.Select(road => road.roadWidth));
    }

    /// <summary>
    /// With filterSize 3 the ten points keep indexes 0, 1, 4, 7 and 9: the first, every third from
    /// index 1, and the last. Filter 0 keeps all ten, and Track's two points are both ends.
    /// </summary>
    [Theory]
    [InlineData("Main Road", 3, new float[] { 0f, 10f, 40f, 70f, 90f })]
    [InlineData("Main Road", 0, new float[] { 0f, 10f, 20f, 30f, 40f, 50f, 60f, 70f, 80f, 90f })]
    [InlineData("Track", 3, new float[] { 0f, 30f })]
    public void GetERRoadSplinePoints_KeepsEndsAndEveryFilterSizeThPoint(string roadName, int filterSize, float[] expectedX)
    {
        Vector3[] points = LBIntegration.GetERRoadSplinePoints(new LBRoad { roadName = roadName }, LBRoad.SplineType.CenterSpline, filterSize);
        Assert.Equal(expectedX, points.Select(point => point.x));
    }

    [Theory]
    [InlineData(LBRoad.SplineType.LeftSpline, 3f)]
    [InlineData(LBRoad.SplineType.RightSpline, -3f)]
    [InlineData(LBRoad.SplineType.MarkerSpline, 0f)]
    public void GetERRoadSplinePoints_GivesTheSideOfTheRoadAsked(LBRoad.SplineType splineType, float expectedZ)
    {
        // The road runs along X and is 6 m wide, so its left side lies at z = 3, its right at z =
        // -3 and the marker on the centre.
        Vector3[] points = LBIntegration.GetERRoadSplinePoints(new LBRoad { roadName = "Main Road" }, splineType, 0);
        Assert.Equal(10, points.Length);
        Assert.All(points, point => Assert.Equal(expectedZ, point.z, 4));
    }

    [Fact]
    public void GetERRoadSplinePoints_OfAMissingRoad_IsNull()
    {
        // A road name not in the network gives null rather than an empty array.
        Assert.Null(LBIntegration.GetERRoadSplinePoints(new LBRoad { roadName = "No Road" }, LBRoad.SplineType.CenterSpline, 3));
    }
}
