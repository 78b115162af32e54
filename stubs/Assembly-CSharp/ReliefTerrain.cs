// Stand-in for the Relief Terrain Pack asset (ReliefTerrain), written from LBIntegration's calls:
// a terrain component with the fields globalSettingsHolder (shared by the scene's ReliefTerrains) and NormalGlobal;
// the scene's RTP_LODmanager comes with the first one.
using UnityEngine;

/// <summary>
/// Relief Terrain Pack rendering of a terrain
/// </summary>
public class ReliefTerrain : MonoBehaviour
{
    /// <summary>
    /// The texture settings, shared by all the ReliefTerrains of the scene
    /// </summary>
    public ReliefTerrainGlobalSettingsHolder globalSettingsHolder = GetSceneSettingsHolder();

    /// <summary>
    /// Global normal map of the terrain (the tessellation heightmap)
    /// </summary>
    public Texture2D NormalGlobal;

    /// <summary>
    /// Gets the settings of the ReliefTerrains already in the scene (new settings for the first one, which also adds the RTP_LODmanager)
    /// </summary>
    private static ReliefTerrainGlobalSettingsHolder GetSceneSettingsHolder()
    {
        if (FindObjectOfType<RTP_LODmanager>() == null)
        {
            new GameObject("_RTP_LODmanager").AddComponent<RTP_LODmanager>();
        }
        ReliefTerrain reliefTerrain = FindObjectOfType<ReliefTerrain>();
        return reliefTerrain != null ? reliefTerrain.globalSettingsHolder : new ReliefTerrainGlobalSettingsHolder();
    }
}
