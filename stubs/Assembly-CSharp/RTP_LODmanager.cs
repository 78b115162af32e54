// Stand-in for the Relief Terrain Pack asset (RTP_LODmanager), written from LBIntegration's calls:
// the scene's manager (added with the first ReliefTerrain) whose flag and LOD fields are set.
using UnityEngine;

/// <summary>
/// Relief Terrain Pack shader feature and level of detail settings of the scene
/// </summary>
public class RTP_LODmanager : MonoBehaviour
{
    public bool dont_sync;
    public bool RTP_CUT_HOLES;
    public int MAX_LOD_FIRST;
    public int MAX_LOD_FIRST_PLUS4;
    public int MAX_LOD_ADD;
    public bool RTP_SUPER_DETAIL_ADD;
    public bool RTP_SUPER_DETAIL_FIRST;
    public bool RTP_TESSELLATION;
    public bool RTP_HEIGHTMAP_SAMPLE_BICUBIC;
}
