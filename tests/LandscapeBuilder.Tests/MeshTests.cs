/*
 * Exercises PopulateTerrainWithMeshes. The constructor, which xUnit runs once per test, gives each
 * test a fresh 1000 m terrain flat at 0.3, i.e. 300 m. Populate runs one mesh type and returns the
 * combine instances of the last LBTerrainMeshController found. Position and Column read the
 * translation and axis columns from each instance's matrix, so tests can check placement, rotation
 * and scale. Tests that need a 100 m terrain call UseLandscapeOf100Metres, which swaps out the
 * shared fields before populating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using FilterMode = LBFilter.FilterMode;
using FilterType = LBFilter.FilterType;

/// <summary>
/// PopulateTerrainWithMeshes (with LBCluster) on a one-terrain landscape at the origin, 1000 m wide and high, flat at 300 m
/// </summary>
public class MeshTests
{
    /// <summary>
    /// Shared by Populate; UseLandscapeOf100Metres replaces them, so later calls work on whichever
    /// landscape is current.
    /// </summary>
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
        // Each test's mesh type starts as ConstantInfluence with an empty Mesh; with the default
        // minProximity of 0, no spacing is asked.
        return new LBLandscapeMesh { mesh = new Mesh(), meshPlacingMode = LBLandscapeMesh.MeshPlacingMode.ConstantInfluence, maxMeshes = maxMeshes, minProximity = minProximity };
    }

    // The combine instances of the mesh controller that placing the mesh type adds
    private CombineInstance[] Populate(LBLandscapeMesh mesh)
    {
        LBLandscapeTerrain.PopulateTerrainWithMeshes(landscape, tData, terrain.transform, landscape.transform, new List<LBLandscapeMesh> { mesh }, terrain.transform.position, landscape.size, landscape.transform.position, false, terrain.name);
        LBTerrainMeshController[] controllers = landscape.GetComponentsInChildren<LBTerrainMeshController>();
        // The last controller in the hierarchy is taken as this call's, and list entry 0 holds its
        // only mesh type's instances.
        return controllers[controllers.Length - 1].combineInstanceArrayList[0];
    }

    private void UseLandscapeOf100Metres()
    {
        // This uses TestScene's default 100 m size and sets no heights; the calling test sets its
        // own.
        landscape = TestScene.CreateLandscape("Landscape", Vector3.zero, 1);
        terrain = landscape.GetComponentInChildren<Terrain>();
        tData = terrain.terrainData;
    }

    private static Vector3 Position(CombineInstance instance) { return Column(instance, 3); }

    private static Vector3 Column(CombineInstance instance, int column)
    {
        Matrix4x4 m = instance.transform;
        // Column 1 is the rotated and scaled Y axis, column 2 the Z axis and column 3 (the
        // default) the translation; the length of an axis column is the scale along it.
        return column == 1 ? new Vector3(m.m01, m.m11, m.m21) : column == 2 ? new Vector3(m.m02, m.m12, m.m22) : new Vector3(m.m03, m.m13, m.m23);
    }

    /// <summary>
    /// Distance in the XZ plane, ignoring height.
    /// </summary>
    private static float PlanarDistance(Vector3 a, Vector3 b) { return new Vector2(a.x - b.x, a.z - b.z).magnitude; }

    /// <summary>
    /// Vectors count as equal within 1 mm.
    /// </summary>
    private static void AssertNear(Vector3 expected, Vector3 actual) { Assert.InRange((expected - actual).magnitude, 0f, 0.001f); }

    [Fact]
    public void PopulateTerrainWithMeshes_NonPrefabMesh_AddsCombineInstancesToTheController()
    {
        // Five meshes at least 10 m apart easily fit on 1000 m, so all 5 must be placed at the 300
        // m ground height.
        LBLandscapeMesh rocks = NewMesh(5, 10f);

        CombineInstance[] meshes = Populate(rocks);

        Assert.Equal(5, meshes.Length);
        Assert.Equal(5, landscape.numberOfMeshes);
        Assert.All(meshes, instance =>
        {
            Assert.Same(rocks.mesh, instance.mesh);
            Assert.InRange(Position(instance).x, 0f, 1000f); Assert.InRange(Position(instance).z, 0f, 1000f);
            Assert.Equal(300f, Position(instance).y, 2);
        });
    }

    [Fact]
    public void PopulateTerrainWithMeshes_Prefab_ClonesUnderARemovableContainer()
    {
        LBLandscapeMesh rocks = NewMesh(5);
        rocks.usePrefab = true;
        rocks.prefab = GameObject.CreatePrimitive(PrimitiveType.Cube);

        // A prefab type adds no combine instances; its clones go under an LBPrefabItem named from
        // the terrain and prefab names.
        Assert.Empty(Populate(rocks));
        LBPrefabItem container = landscape.GetComponentInChildren<LBPrefabItem>();
        Assert.Equal(terrain.name + " (Cube)", container.name);
        Assert.Equal(5, container.transform.childCount);
        Assert.Equal(5, landscape.numberOfMeshPrefabs);
        Assert.Equal(5, container.GetComponentsInChildren<MeshRenderer>().Length);
        Assert.All(container.GetComponentsInChildren<MeshRenderer>(), clone => { Assert.InRange(clone.transform.position.x, 0f, 1000f); Assert.Equal(300f, clone.transform.position.y, 2); });
        // combined: the clones lose their renderers, filters and colliders
        rocks.isCombineMesh = true; rocks.isCreateCollider = true;
        // With combining on, the 5 clones come back as combine instances, and a second container
        // holds the stripped clones.
        Assert.Equal(5, Populate(rocks).Length);
        GameObject combinedContainer = landscape.GetComponentsInChildren<LBPrefabItem>()[1].gameObject;
        Assert.Equal(5, combinedContainer.transform.childCount);
        Assert.Empty(combinedContainer.GetComponentsInChildren<MeshRenderer>());
        Assert.Empty(combinedContainer.GetComponentsInChildren<Collider>());

        // Removal must take both containers and every Cube clone, while the source cube stays.
        LBLandscapeTerrain.RemoveExistingPrefabs(landscape, false);

        Assert.Empty(landscape.GetComponentsInChildren<LBPrefabItem>());
        Assert.Null(GameObject.Find("Cube(Clone)"));
    }

    [Fact]
    public void PopulateTerrainWithMeshes_RotationScaleOffsetAndAlignment_PlaceEachMesh()
    {
        LBLandscapeMesh rocks = NewMesh(5);
        rocks.randomiseYRotation = false; rocks.XRotation = 10f; rocks.fixedYRotation = 90f;
        // The expected height of 302 m is 300 m of ground plus the 1 m offset times the scale of
        // 2.
        rocks.minScale = rocks.maxScale = 2f; rocks.offset = new Vector3(0f, 1f, 0f);

        Assert.All(Populate(rocks), instance =>
        {
            Assert.Equal(302f, Position(instance).y, 2);
            // Both axis columns must equal the X 10, Y 90 rotation applied to the axis scaled by
            // 2.
            AssertNear(Quaternion.Euler(10f, 90f, 0f) * new Vector3(0f, 2f, 0f), Column(instance, 1));
            AssertNear(Quaternion.Euler(10f, 90f, 0f) * new Vector3(0f, 0f, 2f), Column(instance, 2));
        });
        // on a 45 degree ramp along X, aligned to the terrain: the mesh's up is the terrain normal
        TestScene.SetHeightsAlongX(tData, x => x);
        rocks.isTerrainAligned = true; rocks.XRotation = 0f; rocks.fixedYRotation = 0f; rocks.minScale = rocks.maxScale = 1f;
        Assert.All(Populate(rocks), instance =>
        {
            // On a slope rising along +X at 45 degrees, the normal is (-sin 45, cos 45, 0) =
            // (-0.7071, 0.7071, 0); Z stays (0, 0, 1) because the slope has no Z part.
            AssertNear(new Vector3(-0.7071f, 0.7071f, 0f), Column(instance, 1));
            AssertNear(new Vector3(0f, 0f, 1f), Column(instance, 2));
        });
    }

    [Fact]
    public void PopulateTerrainWithMeshes_FlattenedTerrain_IsLevelWithTheMesh()
    {
        // a 100 m ramp along X (45 degrees), heights 3.125 m apart; one mesh and 20 m flattened around it, raised 5 m
        UseLandscapeOf100Metres();
        TestScene.SetHeightsAlongX(tData, x => x);
        LBLandscapeMesh rocks = NewMesh(100);
        rocks.isTerrainFlattened = true; rocks.flattenDistance = 20f; rocks.flattenHeightOffset = 5f;

        Vector3 position = Position(Populate(rocks)[0]);

        // On this ramp the ground height equals x, so a mesh raised 5 m has y - x = 5.
        Assert.InRange(position.y - position.x, 4.99f, 5.01f);
        float[,] heights = tData.GetHeights(0, 0, 33, 33);
        for (int z = 0; z < 33; z++)
        {
            for (int x = 0; x < 33; x++)
            {
                float distance = new Vector2(x * 3.125f - position.x, z * 3.125f - position.z).magnitude;
                // Points within 9.9 m must hold the mesh height / 100 (normalised). Points past 20
                // x 1.415 m, about the flatten distance times the square root of 2, keep the ramp
                // value x/32. The band between is not checked.
                if (distance < 9.9f) { Assert.Equal(position.y / 100f, heights[z, x], 4); }
                else if (distance > 20f * 1.415f) { Assert.Equal(x / 32f, heights[z, x], 4); }
            }
        }
    }

    [Fact]
    public void PopulateTerrainWithMeshes_Cluster_PlacesAGridOfMeshesAroundOnePlace()
    {
        LBLandscapeMesh rocks = NewMesh(5);
        // A 2 m cluster distance spans a 4 x 4 m area, and resolution 1 puts a point every metre,
        // which gives at most 16 meshes.
        rocks.isClustered = true; rocks.clusterDistance = 2f; rocks.clusterDensity = 1f; rocks.clusterResolution = 1f;
        rocks.minScale = 0.5f; rocks.maxScale = 1.5f;

        CombineInstance[] meshes = Populate(rocks);

        // a 4 x 4 m cluster with a mesh every metre where the noise allows, on the ground
        Assert.InRange(meshes.Length, 5, 16);
        Assert.Equal(meshes.Length, landscape.numberOfMeshes);
        Vector3 first = Position(meshes[0]);
        Assert.All(meshes, instance =>
        {
            Vector3 position = Position(instance);
            Assert.InRange(Math.Abs(position.x - first.x), 0f, 3.001f); Assert.InRange(Math.Abs(position.z - first.z), 0f, 3.001f);
            // X offsets from the first mesh come in whole metres, as the grid steps are 1 m apart.
            Assert.Equal(Math.Round(position.x - first.x), position.x - first.x, 3);
            Assert.Equal(300f, position.y, 2);
            // The random scale of 0.5 to 1.5 shows as the length of the Y axis column.
            Assert.InRange(Column(instance, 1).magnitude, 0.4999f, 1.5001f);
        });
    }

    [Fact]
    public void PopulateTerrainWithMeshes_NearbyTreesAndGrass_AreRemoved()
    {
        // 100 m terrain: 1000 trees, grass everywhere; 3 meshes clear trees within 10 m and grass within 5 m
        UseLandscapeOf100Metres();
        LBLandscapeTerrain.PopulateTerrainWithTrees(tData, new List<LBTerrainTree> { new LBTerrainTree { prefab = new GameObject("Tree"), treePlacingMode = LBTerrainTree.TreePlacingMode.ConstantInfluence, maxTreesPerSqrKm = 100000, minProximity = 0f, useNoise = false } }, 1000, Vector3.zero, landscape.size, Vector3.zero);
        LBLandscapeTerrain.PopulateTerrainWithGrass(tData, new List<LBTerrainGrass> { new LBTerrainGrass { grassPlacingMode = LBTerrainGrass.GrassPlacingMode.ConstantInfluence, useNoise = false } }, Vector3.zero, landscape.size, Vector3.zero);
        LBLandscapeMesh rocks = NewMesh(300, 30f);
        rocks.minTreeProximity = 10f; rocks.minGrassProximity = 5f;

        CombineInstance[] meshes = Populate(rocks);

        Assert.Equal(3, meshes.Length);
        // At least 100 trees remain, and fewer than 1000 show that some were removed.
        Assert.InRange(tData.treeInstances.Length, 100, 999);
        int[,] grass = tData.GetDetailLayer(0, 0, 1024, 1024, 0);
        foreach (CombineInstance instance in meshes)
        {
            Vector3 position = Position(instance);
            Assert.All(tData.treeInstances, tree => Assert.True(PlanarDistance(tree.position * 100f, position) >= 10f));
            for (int z = 0; z < 1024; z++)
            {
                // The 1024 detail cells span 100 m, so dividing a cell index by 10.23 gives
                // metres; the 4.5 m radius keeps inside the 5 m grass proximity.
                for (int x = 0; x < 1024; x++) { if (PlanarDistance(new Vector3(x, 0f, z) / 10.23f, position) < 4.5f) { Assert.Equal(0, grass[z, x]); } }
            }
        }
        Assert.InRange(grass.Cast<int>().Sum(), 1800000, 2100000);
    }

    [Fact]
    public void PopulateTerrainWithMeshes_ProximityToMeshesAndTaggedObjects_KeepsMeshesAway()
    {
        // Unity only accepts this assignment if the project's tag list has Tower.
        GameObject tower = new GameObject("Tower") { tag = "Tower" };
        tower.transform.position = new Vector3(500f, 0f, 500f);
        LBLandscapeMesh rocks = NewMesh(50, 100f);
        // A layer mask value of 1 is layer 0, Default, where a new GameObject sits.
        rocks.filterList.Add(new LBFilter { filterType = FilterType.Proximity, layerMask = new LayerMask { value = 1 }, filterByTag = "Tower", minProximity = 300f });

        CombineInstance[] meshes = Populate(rocks);

        // 50 meshes 100 m apart may not all fit outside the 300 m circle, so any count from 10 to
        // 50 passes.
        Assert.InRange(meshes.Length, 10, 50);
        for (int i = 0; i < meshes.Length; i++)
        {
            Assert.True(PlanarDistance(Position(meshes[i]), tower.transform.position) >= 300f);
            for (int j = i + 1; j < meshes.Length; j++) { Assert.True(PlanarDistance(Position(meshes[i]), Position(meshes[j])) >= 100f); }
        }
    }

    [Theory]
    [InlineData(FilterType.Area, FilterMode.AND, true, false)]
    [InlineData(FilterType.Area, FilterMode.NOT, false, true)]
    [InlineData(FilterType.Texture, FilterMode.AND, true, false)]
    [InlineData(FilterType.Texture, FilterMode.NOT, false, true)]
    public void PopulateTerrainWithMeshes_AreaAndTextureFilters_KeepTheMeshesInOrOut(FilterType filterType, FilterMode filterMode, bool onLeft, bool onRight)
    {
        // the left half is the area, and is textured Left
        tData.alphamapResolution = 32;
        LBTerrainTexture left = new LBTerrainTexture { texture = new Texture2D(4, 4), texturingMode = LBTerrainTexture.TexturingMode.ConstantInfluence };
        left.filterList.Add(new LBTextureFilter { areaRect = new Rect(0f, 0f, 500f, 1000f) });
        LBTerrainTexture right = new LBTerrainTexture { texture = new Texture2D(4, 4), texturingMode = LBTerrainTexture.TexturingMode.ConstantInfluence, strength = 0.1f };
        LBLandscapeTerrain.TextureTerrain(tData, new List<LBTerrainTexture> { left, right }, Vector3.zero, landscape.size, Vector3.zero);
        LBLandscapeMesh rocks = NewMesh(50);
        // Both areaRect and terrainTexture are set, so the same filter works for either filter
        // type in the rows.
        rocks.filterList.Add(new LBFilter { filterType = filterType, filterMode = filterMode, areaRect = new Rect(0f, 0f, 500f, 1000f), terrainTexture = left });

        CombineInstance[] meshes = Populate(rocks);

        // 470 and 530 leave a band either side of x = 500 unchecked.
        Assert.Equal(onLeft, Array.Exists(meshes, instance => Position(instance).x < 470f));
        Assert.Equal(onRight, Array.Exists(meshes, instance => Position(instance).x > 530f));
    }

    // a texture filter that every place passes (NOT a texture missing from the terrain) before an AND area over the left half
    [Fact]
    public void PopulateTerrainWithMeshes_AndAreaAfterATextureFilter_KeepsTheMeshesInTheArea()
    {
        LBLandscapeMesh rocks = NewMesh(50);
        rocks.filterList.Add(new LBFilter { filterType = FilterType.Texture, filterMode = FilterMode.NOT, terrainTexture = new LBTerrainTexture { texture = new Texture2D(4, 4) } });
        rocks.filterList.Add(new LBFilter { filterType = FilterType.Area, filterMode = FilterMode.AND, areaRect = new Rect(0f, 0f, 500f, 1000f) });

        CombineInstance[] meshes = Populate(rocks);

        Assert.NotEmpty(meshes);
        Assert.All(meshes, instance => Assert.InRange(Position(instance).x, 0f, 500f));
    }

    [Fact]
    public void PopulateTerrainWithMeshes_MeshWithoutAnAreaFilter_IsPlacedBesideOneWithAnAreaFilter()
    {
        LBLandscapeMesh fenced = NewMesh(50);
        // The area filter here belongs only to fenced. rocks has a Tower proximity filter, and
        // this test creates no tower.
        fenced.filterList.Add(new LBFilter { filterType = FilterType.Area, areaRect = new Rect(0f, 0f, 500f, 1000f) });
        LBLandscapeMesh rocks = NewMesh(50);
        rocks.filterList.Add(new LBFilter { filterType = FilterType.Proximity, layerMask = new LayerMask { value = 1 }, filterByTag = "Tower", minProximity = 300f });

        // One call with two types fills one controller with one instance array per type, and index
        // 1 belongs to rocks.
        LBLandscapeTerrain.PopulateTerrainWithMeshes(landscape, tData, terrain.transform, landscape.transform, new List<LBLandscapeMesh> { fenced, rocks }, Vector3.zero, landscape.size, Vector3.zero, false);

        List<CombineInstance[]> meshes = landscape.GetComponentInChildren<LBTerrainMeshController>().combineInstanceArrayList;
        Assert.Equal(50, meshes[1].Length);
        Assert.Contains(meshes[1], instance => Position(instance).x > 530f);
    }

    [Fact]
    public void PopulateTerrainWithMeshes_DisabledAndPrefablessMeshes_PlaceNothing()
    {
        LBLandscapeMesh disabled = NewMesh(50);
        disabled.isDisabled = true;
        LBLandscapeMesh noPrefab = NewMesh(50);
        // usePrefab is set but no prefab is given.
        noPrefab.usePrefab = true;

        LBLandscapeTerrain.PopulateTerrainWithMeshes(landscape, tData, terrain.transform, landscape.transform, new List<LBLandscapeMesh> { disabled, noPrefab }, Vector3.zero, landscape.size, Vector3.zero, false);

        Assert.Empty(landscape.GetComponentInChildren<LBTerrainMeshController>().combineInstanceArrayList);
        Assert.Null(landscape.GetComponentInChildren<LBPrefabItem>());
        // A null TerrainData gives null and must add no second controller.
        Assert.Null(LBLandscapeTerrain.PopulateTerrainWithMeshes(landscape, null, terrain.transform, landscape.transform, new List<LBLandscapeMesh> { NewMesh(50) }, Vector3.zero, landscape.size, Vector3.zero, false));
        Assert.Single(landscape.GetComponentsInChildren<LBTerrainMeshController>());
    }
}
