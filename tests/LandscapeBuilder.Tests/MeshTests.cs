using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// PopulateTerrainWithMeshes (with LBCluster) on a one-terrain landscape at the origin, 1000 x 1000 m and 1000 m high, flat at 300 m
/// </summary>
public class MeshTests
{
    private LBLandscape landscape;
    private Terrain terrain;
    private TerrainData tData;

    public MeshTests()
    {
        landscape = TestScene.CreateLandscape("Landscape", Vector3.zero, 1, 1000f, 1000f);
        terrain = landscape.GetComponentInChildren<Terrain>();
        tData = terrain.terrainData;
        TestScene.SetFlat(tData, 0.3f);
    }

    private static LBLandscapeMesh NewMesh(int maxMeshes, float minProximity = 0f)
    {
        return new LBLandscapeMesh { mesh = new Mesh(), meshPlacingMode = LBLandscapeMesh.MeshPlacingMode.ConstantInfluence, maxMeshes = maxMeshes, minProximity = minProximity };
    }

    /// <summary>
    /// Places the mesh type on the terrain; returns the combine instances the new mesh controller holds
    /// </summary>
    private CombineInstance[] Populate(LBLandscapeMesh mesh, LBLandscapeMesh.MeshPlacementSpeed speed = LBLandscapeMesh.MeshPlacementSpeed.BestPlacement)
    {
        LBLandscapeTerrain.PopulateTerrainWithMeshes(landscape, tData, terrain.transform, landscape.transform, new List<LBLandscapeMesh> { mesh }, terrain.transform.position, landscape.size, landscape.transform.position, false, terrain.name, speed);
        LBTerrainMeshController[] controllers = landscape.GetComponentsInChildren<LBTerrainMeshController>();
        List<CombineInstance[]> arrays = controllers[controllers.Length - 1].combineInstanceArrayList;
        return arrays.Count == 0 ? null : arrays[0];
    }

    private static Vector3 Position(CombineInstance combineInstance) { return new Vector3(combineInstance.transform.m03, combineInstance.transform.m13, combineInstance.transform.m23); }

    [Fact]
    public void PopulateTerrainWithMeshes_NonPrefabMesh_AddsTheMeshesPerSquareKilometreToTheController()
    {
        LBLandscapeMesh rocks = NewMesh(5, 10f);

        CombineInstance[] meshes = Populate(rocks);

        Assert.Equal(5, meshes.Length);
        Assert.Equal(5, landscape.numberOfMeshes);
        Assert.All(meshes, combineInstance =>
        {
            Assert.Same(rocks.mesh, combineInstance.mesh);
            Assert.InRange(Position(combineInstance).x, 0f, 1000f); Assert.InRange(Position(combineInstance).z, 0f, 1000f);
            Assert.Equal(300f, Position(combineInstance).y, 2);
        });
    }

    [Fact]
    public void PopulateTerrainWithMeshes_Prefab_InstantiatesClonesUnderAContainerThatRemoveExistingPrefabsRemoves()
    {
        LBLandscapeMesh rocks = NewMesh(5);
        rocks.usePrefab = true;
        rocks.prefab = GameObject.CreatePrimitive(PrimitiveType.Cube);

        Assert.Empty(Populate(rocks));
        LBPrefabItem container = landscape.GetComponentInChildren<LBPrefabItem>();
        Assert.Equal(terrain.name + " (Cube)", container.name);
        Assert.Equal(5, container.transform.childCount);
        Assert.Equal(5, landscape.numberOfMeshPrefabs);
        for (int i = 0; i < 5; i++)
        {
            Transform clone = container.transform.GetChild(i);
            Assert.NotNull(clone.GetComponent<MeshRenderer>());
            Assert.InRange(clone.position.x, 0f, 1000f); Assert.Equal(300f, clone.position.y, 2);
        }
        // combined: the clones lose their renderers, filters and colliders
        rocks.isCombineMesh = true; rocks.isCreateCollider = true;
        Assert.Equal(5, Populate(rocks).Length);
        Transform combinedContainer = landscape.GetComponentsInChildren<LBPrefabItem>()[1].transform;
        Assert.Equal(5, combinedContainer.childCount);
        Assert.Empty(combinedContainer.gameObject.GetComponentsInChildren<MeshRenderer>());
        Assert.Empty(combinedContainer.gameObject.GetComponentsInChildren<MeshFilter>());
        Assert.Empty(combinedContainer.gameObject.GetComponentsInChildren<Collider>());

        LBLandscapeTerrain.RemoveExistingPrefabs(landscape, false);

        Assert.Empty(landscape.GetComponentsInChildren<LBPrefabItem>());
        Assert.Null(GameObject.Find("Cube(Clone)"));
    }

    [Fact]
    public void PopulateTerrainWithMeshes_RotationScaleOffsetAndTerrainAlignment_PlaceEachMesh()
    {
        LBLandscapeMesh rocks = NewMesh(5);
        rocks.randomiseYRotation = false; rocks.XRotation = 10f; rocks.fixedYRotation = 90f;
        rocks.minScale = rocks.maxScale = 2f; rocks.offset = new Vector3(0f, 1f, 0f);

        CombineInstance[] meshes = Populate(rocks);

        Assert.All(meshes, combineInstance =>
        {
            Matrix4x4 expected = Matrix4x4.TRS(new Vector3(Position(combineInstance).x, 302f, Position(combineInstance).z), Quaternion.Euler(10f, 90f, 0f), Vector3.one * 2f);
            Assert.Equal(expected.m13, combineInstance.transform.m13, 2);
            Assert.Equal(new[] { expected.m00, expected.m01, expected.m02, expected.m10, expected.m11, expected.m12, expected.m20, expected.m21, expected.m22 },
                new[] { combineInstance.transform.m00, combineInstance.transform.m01, combineInstance.transform.m02, combineInstance.transform.m10, combineInstance.transform.m11, combineInstance.transform.m12, combineInstance.transform.m20, combineInstance.transform.m21, combineInstance.transform.m22 },
                (a, b) => Math.Abs(a - b) < 0.001f);
        });
        // on a 45 degree ramp along X, aligned to the terrain: the mesh's up is the terrain normal
        float[,] heights = new float[33, 33];
        for (int z = 0; z < 33; z++) { for (int x = 0; x < 33; x++) { heights[z, x] = x / 32f; } }
        tData.SetHeights(0, 0, heights);
        rocks.isTerrainAligned = true; rocks.XRotation = 0f; rocks.fixedYRotation = 0f; rocks.minScale = rocks.maxScale = 1f;
        Assert.All(Populate(rocks), combineInstance =>
        {
            Assert.Equal(-0.7071f, combineInstance.transform.m01, 3); Assert.Equal(0.7071f, combineInstance.transform.m11, 3); Assert.Equal(0f, combineInstance.transform.m21, 3);
            Assert.Equal(1f, combineInstance.transform.m22, 3);
        });
    }

    [Fact]
    public void PopulateTerrainWithMeshes_FlattenedTerrain_IsLevelWithTheMeshUnderIt()
    {
        // a ramp of 100 m along X (45 degrees), 33 heights 3.125 m apart; one mesh and 20 m flattened around it, raised 5 m
        landscape = TestScene.CreateLandscape("Landscape", Vector3.zero, 1);
        terrain = landscape.GetComponentInChildren<Terrain>();
        tData = terrain.terrainData;
        float[,] heights = new float[33, 33];
        for (int z = 0; z < 33; z++) { for (int x = 0; x < 33; x++) { heights[z, x] = x / 32f; } }
        tData.SetHeights(0, 0, heights);
        LBLandscapeMesh rocks = NewMesh(100);
        rocks.isTerrainFlattened = true; rocks.flattenDistance = 20f; rocks.flattenHeightOffset = 5f;

        Vector3 position = Position(Populate(rocks)[0]);

        Assert.InRange(position.y - position.x, 4.99f, 5.01f);
        heights = tData.GetHeights(0, 0, 33, 33);
        for (int z = 0; z < 33; z++)
        {
            for (int x = 0; x < 33; x++)
            {
                float distance = new Vector2(x * 3.125f - position.x, z * 3.125f - position.z).magnitude;
                if (distance < 9.9f) { Assert.Equal(position.y / 100f, heights[z, x], 4); }
                else if (distance > 20f * 1.415f) { Assert.Equal(x / 32f, heights[z, x], 4); }
            }
        }
    }

    [Fact]
    public void PopulateTerrainWithMeshes_Cluster_PlacesTheMeshesOnAGridAroundOnePlace()
    {
        LBLandscapeMesh rocks = NewMesh(5);
        rocks.isClustered = true; rocks.clusterDistance = 2f; rocks.clusterDensity = 1f; rocks.clusterResolution = 1f;
        rocks.minScale = 0.5f; rocks.maxScale = 1.5f;

        CombineInstance[] meshes = Populate(rocks);

        // a 4 x 4 m cluster with a mesh every metre where the noise allows, on the ground
        Assert.InRange(meshes.Length, 5, 16);
        Assert.Equal(meshes.Length, landscape.numberOfMeshes);
        Vector3 first = Position(meshes[0]);
        Assert.All(meshes, combineInstance =>
        {
            Vector3 position = Position(combineInstance);
            Assert.InRange(Math.Abs(position.x - first.x), 0f, 3.001f); Assert.InRange(Math.Abs(position.z - first.z), 0f, 3.001f);
            Assert.Equal(Math.Round(position.x - first.x), position.x - first.x, 3);
            Assert.Equal(300f, position.y, 2);
            Assert.InRange(combineInstance.transform.m11 * combineInstance.transform.m11 + combineInstance.transform.m01 * combineInstance.transform.m01 + combineInstance.transform.m21 * combineInstance.transform.m21, 0.2499f, 2.2501f);
        });
    }

    [Fact]
    public void PopulateTerrainWithMeshes_NearbyTreesAndGrass_AreRemoved()
    {
        // 100 m terrain: 1000 trees, grass everywhere; 3 meshes clear trees within 10 m and grass within 5 m
        landscape = TestScene.CreateLandscape("Landscape", Vector3.zero, 1);
        terrain = landscape.GetComponentInChildren<Terrain>();
        tData = terrain.terrainData;
        LBLandscapeTerrain.PopulateTerrainWithTrees(tData, new List<LBTerrainTree> { new LBTerrainTree { prefab = new GameObject("Tree"), treePlacingMode = LBTerrainTree.TreePlacingMode.ConstantInfluence, maxTreesPerSqrKm = 100000, minProximity = 0f, useNoise = false } }, 1000, Vector3.zero, landscape.size, Vector3.zero);
        LBLandscapeTerrain.PopulateTerrainWithGrass(tData, new List<LBTerrainGrass> { new LBTerrainGrass { grassPlacingMode = LBTerrainGrass.GrassPlacingMode.ConstantInfluence, useNoise = false } }, Vector3.zero, landscape.size, Vector3.zero);
        LBLandscapeMesh rocks = NewMesh(300, 30f);
        rocks.minTreeProximity = 10f; rocks.minGrassProximity = 5f;

        CombineInstance[] meshes = Populate(rocks);

        Assert.Equal(3, meshes.Length);
        Assert.InRange(tData.treeInstances.Length, 100, 999);
        int[,] grass = tData.GetDetailLayer(0, 0, 1024, 1024, 0);
        foreach (CombineInstance combineInstance in meshes)
        {
            Vector3 position = Position(combineInstance);
            Assert.All(tData.treeInstances, tree => Assert.True(new Vector2(tree.position.x * 100f - position.x, tree.position.z * 100f - position.z).magnitude >= 10f));
            for (int z = 0; z < 1024; z++)
            {
                for (int x = 0; x < 1024; x++) { if (new Vector2(x / 10.23f - position.x, z / 10.23f - position.z).magnitude < 4.5f) { Assert.Equal(0, grass[z, x]); } }
            }
        }
        long total = 0;
        foreach (int density in grass) { total += density; }
        Assert.InRange(total, 1800000, 2100000);
    }

    [Fact]
    public void PopulateTerrainWithMeshes_ProximityToMeshesAndTaggedObjects_KeepsTheMeshesAway()
    {
        GameObject tower = new GameObject("Tower") { tag = "Tower" };
        tower.transform.position = new Vector3(500f, 0f, 500f);
        LBLandscapeMesh rocks = NewMesh(50, 100f);
        rocks.filterList.Add(new LBFilter { filterType = LBFilter.FilterType.Proximity, layerMask = new LayerMask { value = 1 }, filterByTag = "Tower", minProximity = 300f });

        CombineInstance[] fastestMeshes = Populate(rocks, LBLandscapeMesh.MeshPlacementSpeed.FastestPlacement);
        CombineInstance[] bestMeshes = Populate(rocks);

        Assert.InRange(fastestMeshes.Length, 1, bestMeshes.Length - 1);
        foreach (CombineInstance[] meshes in new[] { fastestMeshes, bestMeshes })
        {
            for (int i = 0; i < meshes.Length; i++)
            {
                Vector3 position = Position(meshes[i]);
                Assert.True(new Vector2(position.x - 500f, position.z - 500f).magnitude >= 300f);
                for (int j = i + 1; j < meshes.Length; j++) { Assert.True(new Vector2(position.x - Position(meshes[j]).x, position.z - Position(meshes[j]).z).magnitude >= 100f); }
            }
        }
    }

    [Theory]
    [InlineData(LBFilter.FilterType.Area, LBFilter.FilterMode.AND, true, false)]
    [InlineData(LBFilter.FilterType.Area, LBFilter.FilterMode.NOT, false, true)]
    [InlineData(LBFilter.FilterType.Texture, LBFilter.FilterMode.AND, true, false)]
    [InlineData(LBFilter.FilterType.Texture, LBFilter.FilterMode.NOT, false, true)]
    public void PopulateTerrainWithMeshes_AreaAndTextureFilters_KeepTheMeshesOnOrOffTheLeftHalf(LBFilter.FilterType filterType, LBFilter.FilterMode filterMode, bool onLeft, bool onRight)
    {
        // the left half is the area, and is textured Left
        tData.alphamapResolution = 32;
        LBTerrainTexture left = new LBTerrainTexture { texture = new Texture2D(4, 4), texturingMode = LBTerrainTexture.TexturingMode.ConstantInfluence };
        left.filterList.Add(new LBTextureFilter { areaRect = new Rect(0f, 0f, 500f, 1000f) });
        LBTerrainTexture right = new LBTerrainTexture { texture = new Texture2D(4, 4), texturingMode = LBTerrainTexture.TexturingMode.ConstantInfluence, strength = 0.1f };
        LBLandscapeTerrain.TextureTerrain(tData, new List<LBTerrainTexture> { left, right }, Vector3.zero, landscape.size, Vector3.zero);
        LBLandscapeMesh rocks = NewMesh(50);
        rocks.filterList.Add(new LBFilter { filterType = filterType, filterMode = filterMode, areaRect = new Rect(0f, 0f, 500f, 1000f), terrainTexture = left });

        CombineInstance[] meshes = Populate(rocks);

        Assert.Equal(onLeft, Array.Exists(meshes, combineInstance => Position(combineInstance).x < 470f));
        Assert.Equal(onRight, Array.Exists(meshes, combineInstance => Position(combineInstance).x > 530f));
    }

    [Fact]
    public void PopulateTerrainWithMeshes_DisabledMeshesPrefabsWithoutAPrefabAndMissingTerrainData_PlaceNothing()
    {
        LBLandscapeMesh disabled = NewMesh(50);
        disabled.isDisabled = true;
        LBLandscapeMesh noPrefab = NewMesh(50);
        noPrefab.usePrefab = true;

        LBLandscapeTerrain.PopulateTerrainWithMeshes(landscape, tData, terrain.transform, landscape.transform, new List<LBLandscapeMesh> { disabled, noPrefab }, Vector3.zero, landscape.size, Vector3.zero, false);

        Assert.Empty(landscape.GetComponentInChildren<LBTerrainMeshController>().combineInstanceArrayList);
        Assert.Null(landscape.GetComponentInChildren<LBPrefabItem>());
        Assert.Equal(0, landscape.numberOfMeshes + landscape.numberOfMeshPrefabs);
        Assert.Null(LBLandscapeTerrain.PopulateTerrainWithMeshes(landscape, null, terrain.transform, landscape.transform, new List<LBLandscapeMesh> { NewMesh(50) }, Vector3.zero, landscape.size, Vector3.zero, false));
        Assert.Single(landscape.GetComponentsInChildren<LBTerrainMeshController>());
    }
}
