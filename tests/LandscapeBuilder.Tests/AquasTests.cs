/*
 * Checks how LBIntegration's AQUAS helpers set up a water plane and a main camera: river water
 * added to the scene or to a mesh, the camera script, underwater camera effects, the lens effects'
 * water-plane list and the border objects. Each test starts from the constructor's objects, calls
 * LBIntegration's static methods on them, then reads back components, named children and material
 * values. Several tests add and then remove on the same objects, so both directions are checked in
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>
/// The AQUAS jobs of LBIntegration, on a water plane and a main camera
/// </summary>
public class AquasTests
{
    private GameObject water;
    private GameObject mainCamera;

    /// <summary>
    /// A cleared scene with a water plane (renderer with a material, mesh collider) at (100, 10, 200) and a main camera
    /// </summary>
    public AquasTests()
    {
        TestScene.Clear();
        water = new GameObject("Water", typeof(MeshRenderer), typeof(MeshCollider));
        // The plane starts with its own material so the river case visibly replaces it: the first
        // test expects the renderer to end up holding the exact river material instance.
        water.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("AQUAS/Desktop"));
        water.transform.position = new Vector3(100f, 10f, 200f);
        // Its Camera component is what lets the camera calls do anything: the same calls made on
        // the camera-less water add nothing.
        mainCamera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
    }

    /// <summary>
    /// A caustics prefab: a projector with its material
    /// </summary>
    private static Transform CreateCausticsPrefab()
    {
        // The prefab carries its own material so the test can check that each projector made from
        // it gets a separate material copy.
        Projector projector = new GameObject("Caustics").AddComponent<Projector>();
        projector.material = new Material(Shader.Find("Projector/Caustics"));
        return projector.transform;
    }

    /// <summary>
    /// xUnit's float Equal with precision 3 rounds both values to three decimals, so results pass
    /// when they lie within about 0.0005 of the expected point.
    /// </summary>
    private static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(0f, Vector3.Distance(expected, actual), 3);
    }

    [Fact]
    public void AddAQUASWaterToScene_ScalesTheRiverAndAddsComponentsProbeAndCaustics()
    {
        Transform primaryPrefab = CreateCausticsPrefab(), secondaryPrefab = CreateCausticsPrefab();
        Material riverMaterial = new Material(Shader.Find("AQUAS/River"));
        // Two sizes are in play: the parameters' 200 x 100 drives the plane's scale, while the
        // LBWater's 300 x 100 passed below drives the projectors' size.
        LBWaterParameters waterParms = new LBWaterParameters { waterTransform = water.transform, waterSize = new Vector2(200f, 100f), waterPosition = water.transform.position, isRiver = true, riverMaterial = riverMaterial, waterMainCamera = mainCamera.GetComponent<Camera>(), waterCausticsPrefabList = new List<Transform> { primaryPrefab, secondaryPrefab } };
        Assert.True(LBIntegration.isAQUASInstalled(true));
        Assert.True(LBIntegration.isAQUASRiverInstalled(true));
        // With 10 and 4 as the divisors, the scale is max(20, 25) = 25, applied to all three axes.
        LBIntegration.AddAQUASWaterToScene(waterParms, new LBWater { waterSize = new Vector2(300f, 100f) }, 10f, 4f);

        AssertNear(new Vector3(25f, 25f, 25f), water.transform.localScale); // max(200 / 10, 100 / 4)
        Assert.Null(water.GetComponent<MeshCollider>());
        Renderer renderer = water.GetComponent<Renderer>();
        Assert.Equal(ShadowCastingMode.Off, renderer.shadowCastingMode);
        Assert.Same(riverMaterial, renderer.sharedMaterial);
        // Both values are written into the river material instance itself, so they can be read
        // straight from riverMaterial.
        Assert.Equal(1f, riverMaterial.GetFloat("_EnableCustomFog"));
        Assert.Equal(0.5f, riverMaterial.GetFloat("_Specular"));
        Assert.NotNull(water.GetComponent<AQUAS_Reflection>());
        Assert.NotNull(water.GetComponent<AQUAS_RenderQueueEditor>());
        Assert.NotNull(mainCamera.GetComponent<AQUAS_Camera>());
        Transform probe = water.transform.Find("Reflection Probe");
        Assert.Equal(0.3f, probe.GetComponent<ReflectionProbe>().intensity);
        // No reflectionProbePosition is set here and the probe sits on the water; the next test
        // sets one and sees the probe moved there.
        AssertNear(water.transform.position, probe.position);
        foreach (string name in new[] { "PrimaryCausticsProjector", "SecondaryCausticsProjector" })
        {
            Projector projector = water.transform.Find(name).GetComponent<Projector>();
            Assert.Equal(150f, projector.orthographicSize); // half the LBWater's width
            // Each projector must hold its own material object while sharing the prefab's shader.
            Assert.NotSame(primaryPrefab.GetComponent<Projector>().material, projector.material);
            Assert.Same(primaryPrefab.GetComponent<Projector>().material.shader, projector.material.shader);
            AssertNear(water.transform.position, projector.transform.position);
        }
    }

    [Fact]
    public void AddAQUASWaterToMesh_SetsUpTheRiverOnce_AndRemoveAQUASComponentsUndoesIt()
    {
        LBWaterParameters waterParms = new LBWaterParameters { waterTransform = water.transform, isRiver = true, reflectionProbePosition = new Vector3(110f, 12f, 190f) };
        Assert.True(LBIntegration.AddAQUASWaterToMesh(waterParms, new LBWater()));
        // Repeating the call still returns true, and the asserts below find one of each component
        // and one child, so nothing is added twice.
        Assert.True(LBIntegration.AddAQUASWaterToMesh(waterParms, new LBWater()));
        Assert.Single(water.GetComponents<AQUAS_Reflection>());
        Assert.Single(water.GetComponents<AQUAS_RenderQueueEditor>());
        Assert.Equal(1, water.transform.childCount);
        AssertNear(new Vector3(110f, 12f, 190f), water.transform.Find("Reflection Probe").position);
        Assert.Null(water.GetComponent<MeshCollider>());
        Assert.Equal(ShadowCastingMode.Off, water.GetComponent<Renderer>().shadowCastingMode);

        // Removal takes off both AQUAS components and the probe, leaving the plane with no
        // children.
        Assert.True(LBIntegration.RemoveAQUASComponents(water, true));
        Assert.Null(water.GetComponent<AQUAS_Reflection>());
        Assert.Null(water.GetComponent<AQUAS_RenderQueueEditor>());
        Assert.Equal(0, water.transform.childCount);
    }

    [Fact]
    public void AddAQUASWaterToMesh_LeavesALakeOrAnObjectWithoutRendererAlone()
    {
        // A lake reports success but keeps its collider and gets no reflection; the camera object
        // below has no renderer, so that call fails.
        Assert.True(LBIntegration.AddAQUASWaterToMesh(new LBWaterParameters { waterTransform = water.transform, isRiver = false }, new LBWater()));
        Assert.NotNull(water.GetComponent<MeshCollider>());
        Assert.Null(water.GetComponent<AQUAS_Reflection>());
        Assert.False(LBIntegration.AddAQUASWaterToMesh(new LBWaterParameters { waterTransform = mainCamera.transform, isRiver = true }, new LBWater()));
        Assert.Null(mainCamera.GetComponent<AQUAS_Reflection>());
    }

    [Fact]
    public void AQUASCameraScript_IsAddedToACameraAndRemoved()
    {
        bool isSceneSaveRequired = false;
        LBIntegration.AddAQUASCameraScript(water, true, ref isSceneSaveRequired); // no camera there
        Assert.Null(water.GetComponent<AQUAS_Camera>());
        Assert.False(isSceneSaveRequired);
        LBIntegration.AddAQUASCameraScript(mainCamera, true, ref isSceneSaveRequired);
        Assert.NotNull(mainCamera.GetComponent<AQUAS_Camera>());
        Assert.True(isSceneSaveRequired);
        // Reset between calls so the next assert shows that removal on its own sets the flag.
        isSceneSaveRequired = false;
        LBIntegration.RemoveAQUASCameraScript(mainCamera, true, ref isSceneSaveRequired);
        Assert.Null(mainCamera.GetComponent<AQUAS_Camera>());
        Assert.True(isSceneSaveRequired);
    }

    [Fact]
    public void AQUASEnableUnderwaterFX_SetsUpTheCameraEffects_ThenTakesThemOff()
    {
        LBLandscape landscape = TestScene.CreateLandscape("LS", Vector3.zero, 1, 500f, clear: false);
        Transform underWaterFXPrefab = new GameObject("UnderwaterFX", typeof(AQUAS_LensEffects)).transform;
        // True with an effects prefab turns the effects on; the later call with false and a null
        // prefab turns them off.
        LBIntegration.AQUASEnableUnderwaterFX(landscape, water, new Vector2(500f, 500f), 10f, mainCamera, true, underWaterFXPrefab, true);

        Bloom bloom = mainCamera.GetComponent<Bloom>();
        // Each image effect is added disabled but with its values already set.
        Assert.Equal(new object[] { false, 0.4f, 0.5f, 1 }, new object[] { bloom.enabled, bloom.bloomIntensity, bloom.bloomThreshold, bloom.bloomBlurIterations });
        BlurOptimized blur = mainCamera.GetComponent<BlurOptimized>();
        Assert.Equal(new object[] { false, 0, 1.5f, 2 }, new object[] { blur.enabled, blur.downsample, blur.blurSize, blur.blurIterations });
        VignetteAndChromaticAberration vignette = mainCamera.GetComponent<VignetteAndChromaticAberration>();
        Assert.Equal(new object[] { false, 0f, 0.54f, 1f, 0f }, new object[] { vignette.enabled, vignette.intensity, vignette.blur, vignette.blurDistance, vignette.chromaticAberration });
        NoiseAndGrain noise = mainCamera.GetComponent<NoiseAndGrain>();
        Assert.Equal(new object[] { false, false, false, 1.86f, 0f, 1f, 1f, 0.2f, 0.276f, new Vector3(512f, 512f, 512f) },
                     new object[] { noise.enabled, noise.dx11Grain, noise.monochrome, noise.intensityMultiplier, noise.generalIntensity, noise.blackIntensity, noise.whiteIntensity, noise.midGrey, noise.softness, noise.tiling });
        SunShafts sunShafts = mainCamera.GetComponent<SunShafts>();
        Assert.Equal(new object[] { false, 0.6f, 1f, 3, 0.1f }, new object[] { sunShafts.enabled, sunShafts.sunShaftIntensity, sunShafts.sunShaftBlurRadius, sunShafts.radialBlurIterations, sunShafts.maxRadius });
        Assert.False(mainCamera.GetComponent<GlobalFog>().enabled);
        Assert.True(mainCamera.GetComponent<AudioSource>().enabled);
        // A copy of the prefab is placed under the camera, pointed at this camera and this single
        // water plane.
        AQUAS_LensEffects lensEffects = mainCamera.transform.Find("UnderWaterCameraEffects").GetComponent<AQUAS_LensEffects>();
        Assert.True(lensEffects.gameObjects.useSquaredPlanes);
        Assert.Same(mainCamera, lensEffects.gameObjects.mainCamera);
        Assert.Equal(new[] { water }, lensEffects.gameObjects.waterPlanes);
        Assert.Null(underWaterFXPrefab.GetComponent<AQUAS_LensEffects>().gameObjects.mainCamera); // the prefab stays as it was
        Assert.Equal(500f, mainCamera.GetComponent<Camera>().farClipPlane);
        Assert.Equal(4, water.transform.Find("Borders").childCount);

        LBIntegration.AQUASEnableUnderwaterFX(landscape, water, new Vector2(500f, 500f), 10f, mainCamera, false, null, true);
        // Turning off removes every MonoBehaviour from the camera and the effects child, and
        // leaves the AudioSource in place but disabled.
        Assert.Empty(mainCamera.GetComponents<MonoBehaviour>());
        Assert.Null(mainCamera.transform.Find("UnderWaterCameraEffects"));
        Assert.False(mainCamera.GetComponent<AudioSource>().enabled);
        Assert.Null(water.transform.Find("Borders"));
    }

    [Fact]
    public void AQUASEnableUnderwaterFX_OnAnObjectWithoutCamera_AddsNothing()
    {
        Transform underWaterFXPrefab = new GameObject("UnderwaterFX", typeof(AQUAS_LensEffects)).transform;
        LBIntegration.AQUASEnableUnderwaterFX(null, water, new Vector2(500f, 500f), 10f, water, true, underWaterFXPrefab, true);
        Assert.Null(water.GetComponent<Bloom>());
        Assert.Equal(0, water.transform.childCount);
    }

    [Fact]
    public void AQUASUpdateWaterPlanes_PointsTheLensEffectsAtTheWater()
    {
        AQUAS_LensEffects lensEffects = new GameObject("UnderWaterCameraEffects").AddComponent<AQUAS_LensEffects>();
        lensEffects.transform.SetParent(mainCamera.transform);
        // The list starts with a wrong entry, so the assert shows the update replaces its contents
        // rather than appending.
        lensEffects.gameObjects.waterPlanes.Add(mainCamera);
        LBIntegration.AQUASUpdateWaterPlanes(mainCamera, water, true);
        Assert.Equal(new[] { water }, lensEffects.gameObjects.waterPlanes);
    }

    [Fact]
    public void AQUASUpdateBorders_PutsFourBordersAroundTheWater_AndResizesThem()
    {
        // The second call, with 20 instead of 10, runs on existing borders; the single Borders
        // object asserted below shows they are resized, not duplicated.
        LBIntegration.AQUASUpdateBorders(null, water, new Vector2(60f, 60f), 10f, true);
        LBIntegration.AQUASUpdateBorders(null, water, new Vector2(60f, 60f), 20f, true);
        Transform borders = water.transform.Find("Borders");
        Assert.Single(water.GetComponentsInChildren<Transform>(), transform => transform.name == "Borders");
        // Around water at (100, 10, 200) with size 60, each border sits 30 m from the centre: left
        // and right at z 230 and 170, top and bottom at x 130 and 70.
        AssertNear(new Vector3(100f, 10f, 230f), borders.Find("Left Border").position);
        AssertNear(new Vector3(100f, 10f, 170f), borders.Find("Right Border").position);
        AssertNear(new Vector3(130f, 10f, 200f), borders.Find("Top Border").position);
        AssertNear(new Vector3(70f, 10f, 200f), borders.Find("Bottom Border").position);
        // Borders are 60 m long, 0.1 m thick and 20 m high, the height from the second call.
        AssertNear(new Vector3(60f, 20f, 0.1f), borders.Find("Left Border").lossyScale);
        AssertNear(new Vector3(0.1f, 20f, 60f), borders.Find("Top Border").lossyScale);
    }
}
