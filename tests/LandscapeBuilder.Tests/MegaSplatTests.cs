/*
 * Runs the MegaSplat calls of LBIntegration in a scene without MegaSplat installed. The enable
 * call must fail and leave both the landscape and terrain materials unset. The name builders must
 * derive their names from the landscape name. The mesh copy must move the _SplatControl pixels
 * into vertex-colour alpha and UV channel 3, but only when the mesh name matches a terrain of the
 * landscape.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The MegaSplat jobs of LBIntegration that work without MegaSplat: names, and the splat control copied onto a terrain mesh
/// </summary>
public class MegaSplatTests
{
    [Fact]
    public void MegaSplat_IsReportedNotInstalled_AndLeavesTheTerrainAlone()
    {
        LBLandscape landscape = TestScene.CreateLandscape("LS", Vector3.zero, 1);
        Terrain terrain = landscape.GetComponentInChildren<Terrain>();
        Assert.False(LBIntegration.IsMegaSplatInstalled(true));
        Assert.False(LBIntegration.MegaSplatEnable(landscape, terrain, new Material(Shader.Find("MegaSplat/Terrain")), true, true));
        Assert.Null(landscape.terrainCustomMaterial);
        Assert.Null(terrain.materialTemplate);
    }

    /// <summary>
    /// isMesh adds _Mesh to the material and shader names; includeExtension adds .mat to the
    /// material name and .asset to the config name; the shader name builder takes no extension
    /// flag.
    /// </summary>
    [Theory]
    [InlineData(false, false, "LS_MegaSplatMaterial", "LS_MegaSplat", "LS_MegaSplat_tarray_config")]
    [InlineData(true, true, "LS_Mesh_MegaSplatMaterial.mat", "LS_Mesh_MegaSplat", "LS_MegaSplat_tarray_config.asset")]
    public void MegaSplatNames_FollowTheLandscapeName(bool isMesh, bool includeExtension, string materialName, string shaderName, string configName)
    {
        Assert.Equal(materialName, LBIntegration.MegaSplatGetMaterialName("LS", isMesh, includeExtension));
        Assert.Equal(shaderName, LBIntegration.MegaSplatGetShaderName("LS", isMesh));
        Assert.Equal(configName, LBIntegration.MegaSplatGetTextureArrayConfigName("LS", includeExtension));
    }

    [Theory]
    [InlineData("LS Terrain00_Mesh", true)]
    [InlineData("LS Terrain99_Mesh", false)] // no such terrain in the landscape
    public void MegaSplatCopyTexturesToMesh_CopiesTheSplatControlUnderEachUV(string meshName, bool isCopied)
    {
        LBLandscape landscape = TestScene.CreateLandscape("LS", Vector3.zero, 1);
        Color[] splatColours = { new Color(0.1f, 0.2f, 0.3f), new Color(0.4f, 0.5f, 0.6f), new Color(0.7f, 0.8f, 0.9f), new Color(1f, 0f, 0.5f) };
        Texture2D splatControl = new Texture2D(2, 2);
        // p % 2 is the pixel column and p / 2 the row, so colours 0 to 3 fill (0,0), (1,0), (0,1)
        // and (1,1).
        for (int p = 0; p < 4; p++) { splatControl.SetPixel(p % 2, p / 2, splatColours[p]); }
        landscape.terrainCustomMaterial = new Material(Shader.Find("MegaSplat/Terrain"));
        landscape.terrainCustomMaterial.SetTexture("_SplatControl", splatControl);
        Mesh mesh = new Mesh { name = meshName };
        mesh.uv = new[] { new Vector2(0.25f, 0.25f), new Vector2(0.75f, 0.25f), new Vector2(0.25f, 0.75f), new Vector2(0.75f, 0.75f) }; // pixel centres
        // White vertex colours show that only the alpha channel changes.
        mesh.colors = new[] { Color.white, Color.white, Color.white, Color.white };

        // The same Mesh comes back, edited in place, whether or not its name matched a terrain.
        Assert.Same(mesh, LBIntegration.MegaSplatCopyTexturesToMesh(landscape, new LBMesh { mesh = mesh, title = "Terrain mesh" }, true));
        List<Vector4> uv3 = new List<Vector4>();
        mesh.GetUVs(3, uv3);
        Color[] colours = mesh.colors;
        // With no matching terrain, UV channel 3 stays empty.
        Assert.Equal(isCopied ? 4 : 0, uv3.Count);
        for (int p = 0; p < uv3.Count; p++)
        {
            // red to the vertex colour alpha, green to uv3.w, blue to uv3.x
            Assert.Equal(new Vector4(splatColours[p].b, 0f, 0f, splatColours[p].g), uv3[p]);
            // RGB stays white; only alpha takes the red channel.
            Assert.Equal(new Color(1f, 1f, 1f, splatColours[p].r), colours[p]);
        }
        if (!isCopied) { Assert.All(colours, colour => Assert.Equal(Color.white, colour)); }
    }
}
