// Stand-in for the Relief Terrain Pack asset (ReliefTerrainGlobalSettingsHolder), written from LBIntegration's calls:
// the fields Bumps, Heights, ReliefTransform, distance_start, RTP_MIP_BIAS, Bump01..BumpAB, HeightMap/2/3, _TessSubdivisions(Far),
// the methods CombineNormals(Texture2D, Texture2D) and RefreshAll().
using UnityEngine;

/// <summary>
/// Relief Terrain Pack texture settings of the scene's terrains (up to 12 layers)
/// </summary>
[System.Serializable]
public class ReliefTerrainGlobalSettingsHolder
{
    /// <summary>
    /// Normal map of each layer
    /// </summary>
    public Texture2D[] Bumps = new Texture2D[12];

    /// <summary>
    /// Height map of each layer
    /// </summary>
    public Texture2D[] Heights = new Texture2D[12];

    /// <summary>
    /// Tiling: Vector4(scale x, scale y, offset x, offset y)
    /// </summary>
    public Vector4 ReliefTransform;

    public float distance_start;
    public float RTP_MIP_BIAS;

    /// <summary>
    /// Normal maps of two layers each, interleaved by CombineNormals
    /// </summary>
    public Texture2D Bump01, Bump23, Bump45, Bump67, Bump89, BumpAB;

    /// <summary>
    /// Height maps of four layers each, one layer a colour channel
    /// </summary>
    public Texture2D HeightMap, HeightMap2, HeightMap3;

    public float _TessSubdivisions;
    public float _TessSubdivisionsFar;

    /// <summary>
    /// Interleaves two normal maps into one texture: X and Y (red and green) of the first in red and green,
    /// X and Y of the second in blue and alpha. The result has the size of the first map.
    /// </summary>
    public Texture2D CombineNormals(Texture2D normalMap1, Texture2D normalMap2)
    {
        int width = normalMap1.width;
        int height = normalMap1.height;
        Color32[] pixels = new Color32[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Color32 normal1 = normalMap1.GetPixel(x, y);
                Color32 normal2 = normalMap2.GetPixel(x * normalMap2.width / width, y * normalMap2.height / height);
                pixels[y * width + x] = new Color32(normal1.r, normal1.g, normal2.r, normal2.g);
            }
        }
        Texture2D combinedNormals = new Texture2D(width, height, TextureFormat.ARGB32, true);
        combinedNormals.SetPixels32(pixels);
        combinedNormals.Apply();
        return combinedNormals;
    }

    /// <summary>
    /// Passes the settings on to the terrain shaders (there are no shaders to refresh in the stand-in)
    /// </summary>
    public void RefreshAll()
    {
    }
}
