/// <summary>
/// Image modifier operations
/// </summary>
public class LBModifierImageOperations
{
    /// <summary>How an image modifier combines the image with the terrain heights</summary>
    public enum LBModifierImageMethod { Add, Subtract, Multiply, Replace, ReplaceLandform }
}
