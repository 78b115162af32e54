// Stand-in for the AQUAS asset (AQUAS_RiverSetup), written from LBIntegration's calls: only its existence is checked.

/// <summary>
/// AQUAS river generator (editor)
/// </summary>
public class AQUAS_RiverSetup
{
}
