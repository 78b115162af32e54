/// <summary>
/// A road made with a third party road asset (EasyRoads3D) that the landscape can follow
/// </summary>
public class LBRoad
{
    /// <summary>
    /// The splines along a road
    /// </summary>
    public enum SplineType
    {
        /// <summary>
        /// The numbers are set explicitly so that reordering the members does not change the value
        /// of any spline type.
        /// </summary>
        CenterSpline = 0,
        LeftSpline = 1,
        RightSpline = 2,
        MarkerSpline = 3
    }

    /// <summary>
    /// Name of the road in the road asset
    /// </summary>
    public string roadName;

    /// <summary>
    /// Length of the road in metres
    /// </summary>
    public float roadLength;

    /// <summary>
    /// Width of the road in metres
    /// </summary>
    public float roadWidth;
}
