/*
 * Tests the uNature side of LBIntegration with xUnit. The constructor runs again for each test, so
 * every test gets its own 2 x 2 landscape with its four terrains on layer 8, and a camera tagged
 * MainCamera. The tests enable, update and disable uNature on those terrains. They then check the
 * UNTerrain components, where the UNSeeker ends up and the state of
 * FoliageCore_MainManager.instance. Dispose empties the static GrassLODsSetting.presetList so
 * presets added in one test can't show up in the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uNature.Core.FoliageClasses;
using uNature.Core.Pooling;
using uNature.Core.Sectors;
using uNature.Core.Seekers;
using uNature.Core.Settings;
using uNature.Core.Terrains;
using UnityEngine;
using Xunit;

/// <summary>
/// The uNature jobs of LBIntegration, on a landscape of 2 x 2 terrains and a main camera
/// </summary>
public class UNatureTests : IDisposable
{
    /// <summary>
    /// A pool item type of the project, as uNature finds them
    /// </summary>
    public class GrassPoolItem : PoolItem { }

    private LBLandscape landscape;
    private Terrain[] terrains;
    private GameObject mainCamera;

    public UNatureTests()
    {
        landscape = TestScene.CreateLandscape("LS", Vector3.zero, 2);
        terrains = landscape.GetComponentsInChildren<Terrain>();
        // Layer 8 is the layer the enable test expects in FoliageGenerationLayerMask, as 1 << 8 =
        // 256.
        foreach (Terrain terrain in terrains) { terrain.gameObject.layer = 8; }
        // The MainCamera tag lets the integration find this camera as the seeker's host when no
        // fly camera exists.
        mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        mainCamera.AddComponent<Camera>();
    }

    /// <summary>
    /// presetList is static and outlives the test instance, so only this list needs clearing
    /// between tests.
    /// </summary>
    public void Dispose() { GrassLODsSetting.presetList.Clear(); }

    [Fact]
    public void uNatureEnable_AddsUNTerrainsSeekerAndFoliage_ThenRemovesThem()
    {
        bool isSceneSaveRequired = false;
        // The type is found by the nested class's short name, which resolves to GrassPoolItem.
        landscape.uNaturePoolTypeName = "GrassPoolItem";
        landscape.uNaturePoolAmount = 250;
        landscape.uNatureSectorGrassManagement = false;
        landscape.uNatureSectorResolution = 7;
        Assert.True(LBIntegration.IsuNatureInstalled(true));
        Assert.True(LBIntegration.uNatureEnable(landscape, terrains, true, ref isSceneSaveRequired));
        // A successful enable sets the ref flag to true.
        Assert.True(isSceneSaveRequired);
        Assert.Equal("2.10c", landscape.uNatureProjectVersion);
        foreach (Terrain terrain in terrains)
        {
            UNTerrain unTerrain = terrain.GetComponent<UNTerrain>();
            Assert.Equal(typeof(GrassPoolItem), unTerrain.PoolItemType);
            Assert.Equal(250, unTerrain.PoolAmount);
            Assert.False(unTerrain.manageGrass);
            // Tree management was never set here, yet it comes out true on every UNTerrain.
            Assert.True(unTerrain.manageTrees);
            Assert.Equal(7, unTerrain.sectorResolution);
        }
        Assert.NotNull(mainCamera.GetComponent<UNSeeker>());
        // All four terrains are registered with the manager, in the order GetComponentsInChildren
        // returned them.
        Assert.Equal(terrains, FoliageCore_MainManager.instance.foliageTerrains);
        Assert.Equal(1 << 8, FoliageCore_MainManager.instance.FoliageGenerationLayerMask);

        // uNature's pools and sectors made under the landscape go too
        new GameObject("Pool").AddComponent<Pool>().transform.SetParent(landscape.transform);
        // A sector nested one level down, under a terrain, must also be removed when uNature is
        // disabled.
        new GameObject("Sector").AddComponent<UNTerrainSector>().transform.SetParent(terrains[0].transform);
        // With false, the same call tears down what the earlier call with true added.
        Assert.True(LBIntegration.uNatureEnable(landscape, terrains, false, ref isSceneSaveRequired));
        Assert.All(terrains, terrain => Assert.Null(terrain.GetComponent<UNTerrain>()));
        Assert.Null(mainCamera.GetComponent<UNSeeker>());
        Assert.Empty(landscape.GetComponentsInChildren<Pool>());
        Assert.Empty(landscape.GetComponentsInChildren<UNTerrainSector>());
        // Only uNature objects are removed, so the 2 x 2 = 4 terrains remain.
        Assert.Equal(4, landscape.GetComponentsInChildren<Terrain>().Length);
    }

    [Fact]
    public void uNatureEnable_PutsTheSeekerOnTheFlyCameraFirst()
    {
        bool isSceneSaveRequired = false;
        // A camera carrying LBCameraAnimator takes the seeker ahead of the MainCamera-tagged one.
        GameObject flyCamera = new GameObject("Fly Camera", typeof(Camera), typeof(LBCameraAnimator));
        Assert.True(LBIntegration.uNatureEnable(landscape, terrains, true, ref isSceneSaveRequired));
        Assert.NotNull(flyCamera.GetComponent<UNSeeker>());
        Assert.Null(mainCamera.GetComponent<UNSeeker>());
    }

    [Fact]
    public void uNatureEnable_WithoutLandscapeOrTerrains_DoesNothing()
    {
        bool isSceneSaveRequired = false;
        Assert.False(LBIntegration.uNatureEnable(null, terrains, true, ref isSceneSaveRequired));
        Assert.False(LBIntegration.uNatureEnable(landscape, new Terrain[0], true, ref isSceneSaveRequired));
        // Neither refused call touched the flag.
        Assert.False(isSceneSaveRequired);
        Assert.All(terrains, terrain => Assert.Null(terrain.GetComponent<UNTerrain>()));
    }

    [Fact]
    public void uNatureUpdate_SetsTheLandscapeSettingsOnTheUNTerrains()
    {
        bool isSceneSaveRequired = false;
        // Update only edits UNTerrains that already exist, so before enable it reports false.
        Assert.False(LBIntegration.uNatureUpdate(landscape, terrains, true, ref isSceneSaveRequired)); // no UNTerrain yet
        Assert.False(isSceneSaveRequired);
        LBIntegration.uNatureEnable(landscape, terrains, true, ref isSceneSaveRequired);
        // The flag is reset so the next assertion proves that update alone set it.
        isSceneSaveRequired = false;
        landscape.uNaturePoolTypeName = "GrassPoolItem";
        landscape.uNaturePoolAmount = 40;
        landscape.uNatureTreeManagement = false;
        landscape.uNatureSectorResolution = 3;
        Assert.True(LBIntegration.uNatureUpdate(landscape, terrains, true, ref isSceneSaveRequired));
        Assert.True(isSceneSaveRequired);
        foreach (Terrain terrain in terrains)
        {
            UNTerrain unTerrain = terrain.GetComponent<UNTerrain>();
            Assert.Equal(typeof(GrassPoolItem), unTerrain.PoolItemType);
            Assert.Equal(40, unTerrain.PoolAmount);
            Assert.False(unTerrain.manageTrees);
            Assert.Equal(3, unTerrain.sectorResolution);
        }
    }

    [Theory]
    [InlineData(2000f, 4, 20)] // 1000 m a terrain: ceil(1000 / 512 * 10)
    [InlineData(2000f, 0, 10)]
    [InlineData(0f, 4, 10)]
    public void uNatureSectorResolutionRecommended_ScalesWithTerrainWidth(float landscapeWidth, int terrainCount, int expected)
    {
        // For 2000 m and 4 terrains, 2000 / sqrt(4) = 1000 m per terrain, and 1000 / 512 * 10 =
        // 19.53, which rounds up to 20. A zero terrain count or zero width falls back to 10.
        Assert.Equal(expected, LBIntegration.uNatureSectorResolutionRecommended(new Vector2(landscapeWidth, landscapeWidth), terrainCount));
    }

    [Fact]
    public void uNaturePoolTypes_AreNoneAndThePoolItemTypesOfTheProject()
    {
        // "None" is listed first, ahead of the project's PoolItem subclasses.
        List<string> names = LBIntegration.uNatureGetPoolTypeTextList(true);
        Assert.Equal("None", names[0]);
        Assert.Contains("GrassPoolItem", names);
        Assert.Equal(typeof(GrassPoolItem), LBIntegration.uNatureGetPoolType("GrassPoolItem", true));
        // "None" maps to no type rather than to a PoolItem type.
        Assert.Null(LBIntegration.uNatureGetPoolType("None", true));
    }

    [Fact]
    public void uNatureFoliage_IsCopiedAndItsLayerMaskSet_OnceThereIsAManager()
    {
        // terrains[0] is moved to layer 5 while terrains[1] stays on 8. The later mask of 1 << 5 =
        // 32 shows that the global settings follow terrains[0], not the copied terrain.
        terrains[0].gameObject.layer = 5;
        Assert.False(LBIntegration.uNatureCopyFoliage(terrains[0], true)); // no manager in the scene: nothing to do
        // The manager is created only now, after the copy of terrains[0] has already failed.
        FoliageCore_MainManager.InitializeAndCreateIfNotFound();
        LBIntegration.uNatureCopyFoliage(terrains[1], true);
        LBIntegration.uNatureUpdateFoliageGlobalSettings(landscape, true);
        // The copy of terrains[0] failed before the manager existed, so only terrains[1] is
        // listed.
        Assert.Equal(new[] { terrains[1] }, FoliageCore_MainManager.instance.foliageTerrains);
        Assert.Equal(1 << 5, FoliageCore_MainManager.instance.FoliageGenerationLayerMask);
    }

    [Fact]
    public void uNatureGetGrassPresets_GivesThePresetNames()
    {
        foreach (string name in new[] { "Short Grass", "Tall Grass" })
        {
            GrassLODPreset preset = ScriptableObject.CreateInstance<GrassLODPreset>();
            preset.name = name;
            GrassLODsSetting.presetList.Add(preset);
        }
        // The names come back in the order the presets were added to the list.
        Assert.Equal(new[] { "Short Grass", "Tall Grass" }, LBIntegration.uNatureGetGrassPresets());
    }
}
