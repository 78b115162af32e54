/// <summary>
/// Height mask operations
/// </summary>
public class LBHeightMaskOperations
{
    /// <summary>How heights are masked: not at all, by distance from the landscape centre, or by Perlin noise</summary>
    public enum LBHeightMaskMethod { None, RadialGradient, Noise }
}
