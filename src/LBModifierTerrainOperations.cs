/// <summary>
/// Terrain (noise) modifier operations
/// </summary>
public class LBModifierTerrainOperations
{
    /// <summary>How a terrain modifier combines its heights with the terrain heights</summary>
    public enum LBModifierTerrainMethod { Add, Subtract, Multiply }
}
