using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A landscape: a GameObject whose child GameObjects hold its Terrains, with the landscape-wide settings
/// </summary>
public class LBLandscape : MonoBehaviour
{
    /// <summary>The material a landscape's terrains use: Unity's built-in kinds, a custom material, or MegaSplat</summary>
    public enum TerrainMaterialType { BuiltInStandard, BuiltInLegacyDiffuse, BuiltInLegacySpecular, Custom, MegaSplat }

    /// <summary>Size (metres) of the landscape: x along world X, y along world Z</summary>
    public Vector2 size = new Vector2(2000f, 2000f);
    /// <summary>Log the time taken by each step</summary>
    public bool showTiming = false;
    /// <summary>The terrain textures, in splat prototype order</summary>
    public List<LBTerrainTexture> terrainTexturesList = new List<LBTerrainTexture>();
    /// <summary>The custom material of the terrains (e.g. MegaSplat), or null</summary>
    public Material terrainCustomMaterial;
    /// <summary>Relief Terrain Pack: use tessellation</summary>
    public bool rtpUseTessellation = false;
    /// <summary>uNature: project version, pool item type name ("None" for none), pool amount, grass and tree management, sector resolution</summary>
    public string uNatureProjectVersion = string.Empty;
    public string uNaturePoolTypeName = "None";
    public int uNaturePoolAmount = 100;
    public bool uNatureSectorGrassManagement = true;
    public bool uNatureTreeManagement = true;
    public int uNatureSectorResolution = 10;
    /// <summary>Number of meshes combined, and of mesh prefabs placed, on the landscape</summary>
    public int numberOfMeshes = 0;
    public int numberOfMeshPrefabs = 0;

    /// <summary>
    /// The landscape's terrain next to the given one on the side "LEFT" (-X), "RIGHT" (+X), "TOP" (+Z) or "BOTTOM" (-Z), or null when none
    /// </summary>
    public Terrain GetTerrainNeighbour(Terrain terrain, string side)
    {
        Vector3 position = terrain.transform.position;
        Vector3 terrainSize = terrain.terrainData.size;
        switch (side)
        {
            case "LEFT": position.x -= terrainSize.x; break;
            case "RIGHT": position.x += terrainSize.x; break;
            case "TOP": position.z += terrainSize.z; break;
            case "BOTTOM": position.z -= terrainSize.z; break;
            default: return null;
        }
        foreach (Terrain neighbour in GetComponentsInChildren<Terrain>())
        {
            Vector3 neighbourPosition = neighbour.transform.position;
            if (Mathf.Abs(neighbourPosition.x - position.x) < 0.01f && Mathf.Abs(neighbourPosition.z - position.z) < 0.01f) { return neighbour; }
        }
        return null;
    }

    /// <summary>
    /// The layer of the landscape's terrains (of the landscape itself when it has none)
    /// </summary>
    public int GetLandscapeTerrainLayerIndex()
    {
        Terrain terrain = GetComponentInChildren<Terrain>();
        return terrain != null ? terrain.gameObject.layer : gameObject.layer;
    }

    /// <summary>
    /// World positions of the active scene GameObjects with that tag whose layer is in layerMask; never null
    /// </summary>
    public List<Vector3> GetGameObjectPositions(LayerMask layerMask, string tag)
    {
        List<Vector3> positions = new List<Vector3>();
        foreach (GameObject gameObj in GameObject.FindGameObjectsWithTag(tag))
        {
            if (((1 << gameObj.layer) & layerMask.value) != 0) { positions.Add(gameObj.transform.position); }
        }
        return positions;
    }
}
