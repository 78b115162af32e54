// Stand-in for the MegaSplat asset (SplatArrayShaderGUI), written from LBIntegration's calls: only its existence is checked.

/// <summary>
/// MegaSplat material inspector (editor)
/// </summary>
public class SplatArrayShaderGUI
{
}
