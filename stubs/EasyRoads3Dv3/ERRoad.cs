// Stand-in for the EasyRoads3D v3 asset (EasyRoads3Dv3.ERRoad), written from LBIntegration's calls:
// GetName, GetLength, GetWidth, GetSplinePointsCenter, GetSplinePointsLeftSide, GetSplinePointsRightSide, GetMarkerPositions.
using UnityEngine;

namespace EasyRoads3Dv3
{
    /// <summary>
    /// A road: its centre points (which are also its markers) and its width
    /// </summary>
    public class ERRoad
    {
        private string name;
        private float width;
        private Vector3[] centrePoints;

        /// <summary>
        /// A road through the centre points, of the given width
        /// </summary>
        public ERRoad(string name, float width, Vector3[] centrePoints)
        {
            this.name = name;
            this.width = width;
            this.centrePoints = centrePoints;
        }

        public string GetName() { return name; }

        public float GetWidth() { return width; }

        /// <summary>
        /// Length along the centre points
        /// </summary>
        public float GetLength()
        {
            float length = 0f;
            for (int i = 1; i < centrePoints.Length; i++) { length += Vector3.Distance(centrePoints[i - 1], centrePoints[i]); }
            return length;
        }

        public Vector3[] GetSplinePointsCenter() { return (Vector3[])centrePoints.Clone(); }

        /// <summary>
        /// In this stub the markers are the centre spline points themselves. EasyRoads3D
        /// interpolates its spline between the markers, which gives more points.
        /// </summary>
        public Vector3[] GetMarkerPositions() { return (Vector3[])centrePoints.Clone(); }

        public Vector3[] GetSplinePointsLeftSide() { return GetSidePoints(1f); }

        public Vector3[] GetSplinePointsRightSide() { return GetSidePoints(-1f); }

        /// <summary>
        /// Centre points moved half the width across the road, in the XZ plane (side 1 left, -1 right, looking along the road)
        /// </summary>
        private Vector3[] GetSidePoints(float side)
        {
            Vector3[] sidePoints = new Vector3[centrePoints.Length];
            for (int i = 0; i < centrePoints.Length; i++)
            {
                Vector3 direction = centrePoints[Mathf.Min(i + 1, centrePoints.Length - 1)] - centrePoints[Mathf.Max(i - 1, 0)];
                direction.y = 0f;
                direction = direction.normalized;
                sidePoints[i] = centrePoints[i] + new Vector3(-direction.z, 0f, direction.x) * (side * width / 2f);
            }
            return sidePoints;
        }
    }
}
