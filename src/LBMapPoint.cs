/// <summary>
/// A pixel position on the texture of an LBMap
/// </summary>
public class LBMapPoint
{
    /// <summary>Pixel column of the map texture</summary>
    public int x;
    /// <summary>Pixel row of the map texture, counted from the bottom</summary>
    public int y;

    /// <summary>
    /// Create a map point at pixel column x and row y
    /// </summary>
    public LBMapPoint(int x, int y)
    {
        // The values are kept as given and are not clamped to the texture size, so callers must
        // keep them in range.
        this.x = x;
        this.y = y;
    }
}
