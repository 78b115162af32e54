/*
 * Checks that LBIntegration's Calm Water helpers turn a plane into calm water, through either the
 * scene path (scaled, with caustics) or the mesh path (unscaled), and that disabling takes the
 * reflection off again. Each test uses the plane built in the constructor and checks the common
 * result through AssertCalmWater.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

/// <summary>
/// The Calm Water jobs of LBIntegration, on a water plane
/// </summary>
public class CalmWaterTests
{
    private GameObject water;

    /// <summary>
    /// A cleared scene with a water plane (renderer, mesh collider) at (100, 10, 200)
    /// </summary>
    public CalmWaterTests()
    {
        TestScene.Clear();
        water = new GameObject("Water", typeof(MeshRenderer), typeof(MeshCollider));
        water.transform.position = new Vector3(100f, 10f, 200f);
    }

    /// <summary>
    /// The water is on the Water layer (4), casts no shadow, has no collider, and reflects every layer but Water and 25
    /// </summary>
    private void AssertCalmWater()
    {
        Assert.Equal(4, water.layer);
        Assert.Null(water.GetComponent<MeshCollider>());
        Assert.Equal(ShadowCastingMode.Off, water.GetComponent<Renderer>().shadowCastingMode);
        // Clearing bits 4 and 25 from an all-ones mask gives -1 - 16 - 33554432 = -33554449, so
        // every other layer is still reflected.
        Assert.Equal(~(1 << 4) & ~(1 << 25), water.GetComponent<MirrorReflection>().reflectionMask.value);
    }

    [Fact]
    public void AddCalmWaterToScene_ScalesTheWaterAndAddsReflectionAndCaustics()
    {
        Projector causticsPrefab = new GameObject("Caustics").AddComponent<Projector>();
        causticsPrefab.material = new Material(Shader.Find("Projector/Caustics"));
        LBWaterParameters waterParms = new LBWaterParameters { waterTransform = water.transform, waterSize = new Vector2(100f, 300f), waterCausticsPrefabList = new List<Transform> { causticsPrefab.transform } };
        Assert.True(LBIntegration.IsCalmWaterInstalled(true));
        // The LBWater's width of 240 differs from the parameters' 100, so the projector size of
        // 120 asserted below is traced to the LBWater, while the scale uses the parameters' size.
        Assert.True(LBIntegration.AddCalmWaterToScene(waterParms, new LBWater { waterSize = new Vector2(240f, 300f) }, 10f, 10f, true));
        AssertCalmWater();
        Assert.Equal(0f, Vector3.Distance(new Vector3(30f, 30f, 30f), water.transform.localScale), 4); // max(100 / 10, 300 / 10)
        Projector projector = water.transform.Find("CausticsProjector").GetComponent<Projector>();
        Assert.Equal(120f, projector.orthographicSize); // half the LBWater's width
        Assert.NotSame(causticsPrefab.material, projector.material);
        Assert.Same(causticsPrefab.material.shader, projector.material.shader);
        Assert.Equal(0f, Vector3.Distance(water.transform.position, projector.transform.position), 3);
    }

    [Fact]
    public void AddCalmWaterToMesh_AddsTheReflection_AndEnableCalmWaterComponentsTakesItOff()
    {
        // The mesh path sets up the same calm water as the scene path but leaves the scale at one.
        Assert.True(LBIntegration.AddCalmWaterToMesh(new LBWaterParameters { waterTransform = water.transform }, new LBWater(), true));
        AssertCalmWater();
        Assert.Equal(Vector3.one, water.transform.localScale);
        // Passing false takes the MirrorReflection off the plane, and the call reports success.
        Assert.True(LBIntegration.EnableCalmWaterComponents(water.transform, false, true));
        Assert.Null(water.GetComponent<MirrorReflection>());
    }

    [Fact]
    public void AddCalmWaterToMesh_WithoutRenderer_AddsNoReflection()
    {
        GameObject notWater = new GameObject("Not Water");
        // Without a renderer the call returns false and adds no reflection.
        Assert.False(LBIntegration.AddCalmWaterToMesh(new LBWaterParameters { waterTransform = notWater.transform }, new LBWater(), true));
        Assert.Null(notWater.GetComponent<MirrorReflection>());
    }
}
