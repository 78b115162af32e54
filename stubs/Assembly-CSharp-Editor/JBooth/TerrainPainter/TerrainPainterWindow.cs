// Stand-in for the MegaSplat asset (JBooth.TerrainPainter.TerrainPainterWindow), written from LBIntegration's calls: only its existence is checked.

namespace JBooth.TerrainPainter
{
    /// <summary>
    /// MegaSplat terrain painter window (editor)
    /// </summary>
    public class TerrainPainterWindow
    {
    }
}
