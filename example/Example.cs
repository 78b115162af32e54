/*
 * Builds a scene the way the editor host would, runs the landscape jobs on it in a fixed order and
 * logs one result line per stage. CreateLandscape lays out a grid of 500 m terrains under one
 * LBLandscape. Each per-terrain job is then called in a loop over that landscape's child terrains,
 * with the terrain's world position and the landscape's size and position. Heights are built first
 * because the textures are chosen by height. Edge fixing and stitching run only after every
 * terrain of a landscape has its heights.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Does the host's part (what the Unity editor and Landscape Builder's editor window do): builds a scene
/// with a landscape of 2x2 terrains, runs the jobs on it and prints one line a step.
/// </summary>
public class Example
{
    static void Main()
    {
        // Seeds Unity's random state with a fixed value, so draws from UnityEngine.Random repeat
        // on every run.
        Random.InitState(1);
        GameObject cameraObj = new GameObject("Main Camera");
        cameraObj.tag = "MainCamera";
        cameraObj.AddComponent<Camera>();

        // Two by two terrains give a 1000 m by 1000 m landscape at the origin, with terrain
        // corners at X and Z of 0 and 500 m.
        LBLandscape landscape = CreateLandscape("Landscape", Vector3.zero, 2);
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
        Vector3 landscapePosition = landscape.transform.position;

        // Heights: a Perlin base layer and an image additive layer, a flattened square, smoothing and edges
        Texture2D image = new Texture2D(16, 16);
        // A left-to-right greyscale ramp: column x gets brightness x/15, so column 0 is black and
        // column 15 white, and every row is the same.
        for (int y = 0; y < 16; y++) { for (int x = 0; x < 16; x++) { image.SetPixel(x, y, Color.white * (x / 15f)); } }
        LBLayer perlinLayer = new LBLayer();
        perlinLayer.type = LBLayer.LayerType.PerlinBase;
        perlinLayer.noiseTileSize = 1000f;
        perlinLayer.heightScale = 0.5f;
        LBLayer imageLayer = new LBLayer();
        imageLayer.type = LBLayer.LayerType.ImageAdditive;
        imageLayer.heightmapImage = image;
        imageLayer.imageHeightScale = 0.3f;
        List<LBLayer> layers = new List<LBLayer> { perlinLayer, imageLayer };
        foreach (Terrain terrain in terrains)
        {
            Vector3 position = terrain.transform.position;
            LBLandscapeTerrain.HeightmapFromLayers(landscape, terrain.terrainData, position, landscape.size, landscapePosition, layers);
            // The square runs from 400 m to 600 m on X and Z, so it straddles the point (500, 500)
            // where all four terrains meet. That is why it is passed in every terrain's pass and
            // not just one.
            LBLandscapeTerrain.FlattenModifier(terrain.terrainData, 0.2f, position, new Rect(400f, 400f, 200f, 200f), false, 0.5f);
            LBLandscapeTerrain.SmoothHeightmapFromLayers(landscape, terrain.terrainData, position, layers);
        }
        // Called once, after the loop, so every terrain already holds its final heights when the
        // edges between them are worked on.
        LBLandscapeTerrain.FixTerrainEdges(landscape, terrains);
        // x holds the running minimum and y the running maximum; for example, terrain ranges (10,
        // 80) and (5, 60) fold to (5, 80).
        Vector2 range = new Vector2(float.MaxValue, 0f);
        foreach (Terrain terrain in terrains)
        {
            Vector2 terrainRange = LBLandscapeTerrain.GetTerrainHeightRange(terrain.terrainData, false);
            range = new Vector2(Mathf.Min(range.x, terrainRange.x), Mathf.Max(range.y, terrainRange.y));
        }
        Debug.Log("Heights: from " + range.x.ToString("0.0") + " m to " + range.y.ToString("0.0") + " m; flattened centre at "
            + LBLandscapeTerrain.GetHeight(landscape, new Vector2(500f, 500f), false).ToString("0.0") + " m");

        // Textures: grass below 30% of the terrain height, rock above
        landscape.terrainTexturesList = new List<LBTerrainTexture> { CreateTexture("Grass", 0f, 0.3f), CreateTexture("Rock", 0.3f, 1f) };
        // Grass is first in the list, so it is splat prototype 0 and rock is 1. With terrains 200
        // m high, the switch between them falls at 0.3 × 200 = 60 m.
        foreach (Terrain terrain in terrains)
        {
            LBLandscapeTerrain.TextureTerrain(terrain.terrainData, landscape.terrainTexturesList, terrain.transform.position, landscape.size, landscapePosition);
        }
        Debug.Log("Texture at the landscape's centre: " + LBLandscapeTerrain.GetTextureNameAtPosition(landscape, new Vector3(500f, 0f, 500f), false, 0f, true));

        // Trees, grass and a mesh type
        LBTerrainTree tree = new LBTerrainTree();
        tree.prefab = new GameObject("Tree");
        tree.treePlacingMode = LBTerrainTree.TreePlacingMode.ConstantInfluence;
        tree.maxTreesPerSqrKm = 40;
        LBTerrainGrass grass = new LBTerrainGrass();
        grass.texture = new Texture2D(4, 4);
        grass.grassPlacingMode = LBTerrainGrass.GrassPlacingMode.ConstantInfluence;
        LBLandscapeMesh rocks = new LBLandscapeMesh();
        rocks.mesh = new Mesh();
        rocks.mesh.name = "Rock";
        rocks.meshPlacingMode = LBLandscapeMesh.MeshPlacingMode.ConstantInfluence;
        // maxMeshes is per square kilometre, and this landscape covers 1000 m × 1000 m = 1 km².
        rocks.maxMeshes = 5;
        int treeCount = 0;
        long grassTotal = 0;
        foreach (Terrain terrain in terrains)
        {
            TerrainData tData = terrain.terrainData;
            Vector3 position = terrain.transform.position;
            LBLandscapeTerrain.PopulateTerrainWithTrees(tData, new List<LBTerrainTree> { tree }, 1000, position, landscape.size, landscapePosition);
            LBLandscapeTerrain.PopulateTerrainWithGrass(tData, new List<LBTerrainGrass> { grass }, position, landscape.size, landscapePosition);
            LBLandscapeTerrain.PopulateTerrainWithMeshes(landscape, tData, terrain.transform, landscape.transform, new List<LBLandscapeMesh> { rocks }, position, landscape.size, landscapePosition, false, terrain.name);
            treeCount += tData.treeInstances.Length;
            // Reads detail layer 0 over the terrain's whole 64 × 64 detail grid and adds each
            // cell's density to a total kept across all four terrains.
            foreach (int density in tData.GetDetailLayer(0, 0, tData.detailWidth, tData.detailHeight, 0)) { grassTotal += density; }
        }
        Debug.Log("Trees: " + treeCount + ", grass total: " + grassTotal + ", meshes: " + landscape.numberOfMeshes);

        // A second one-terrain landscape to the right, stitched to the first
        LBLandscape landscape2 = CreateLandscape("Landscape2", new Vector3(1000f, 0f, 0f), 1);
        // The second landscape starts at X = 1000 m, where the first one's X extent ends. Its
        // single 500 m terrain lines up in Z with the first landscape's row from 0 to 500 m, and
        // it only gets heights, from the same layer list.
        foreach (Terrain terrain in landscape2.GetComponentsInChildren<Terrain>())
        {
            LBLandscapeTerrain.HeightmapFromLayers(landscape2, terrain.terrainData, terrain.transform.position, landscape2.size, landscape2.transform.position, layers);
        }
        Debug.Log("Stitched to a second landscape: " + LBLandscapeTerrain.StitchLandscapes(landscape, landscape2, 100, 0.5f, true));

        // Calm Water on a plane
        GameObject water = new GameObject("Water");
        // The renderer and collider are added before the call; the component list logged
        // afterwards shows what the water object ends up holding.
        water.AddComponent<MeshRenderer>();
        water.AddComponent<MeshCollider>();
        LBWaterParameters waterParameters = new LBWaterParameters();
        waterParameters.waterTransform = water.transform;
        waterParameters.waterSize = new Vector2(200f, 200f);
        LBWater lbWater = new LBWater();
        lbWater.waterSize = waterParameters.waterSize;
        bool added = LBIntegration.AddCalmWaterToScene(waterParameters, lbWater, 10f, 10f, true);
        List<string> components = new List<string>();
        foreach (Component component in water.GetComponents<Component>()) { components.Add(component.GetType().Name); }
        Debug.Log("Calm Water added: " + added + "; water components: " + string.Join(", ", components));
    }

    /// <summary>
    /// A GameObject with LBLandscape and count x count child terrains of 33x33 heights, 500 m wide
    /// </summary>
    static LBLandscape CreateLandscape(string name, Vector3 position, int count)
    {
        GameObject landscapeObj = new GameObject(name);
        landscapeObj.transform.position = position;
        LBLandscape landscape = landscapeObj.AddComponent<LBLandscape>();
        // The size is count × 500 m per side, matching the grid of 500 m terrains laid out below.
        landscape.size = new Vector2(500f * count, 500f * count);
        for (int x = 0; x < count; x++)
        {
            for (int z = 0; z < count; z++)
            {
                // The name joins both grid indices; for example, x = 1, z = 0 gives "Landscape
                // Terrain10".
                Terrain terrain = new GameObject(name + " Terrain" + x + z).AddComponent<Terrain>();
                terrain.transform.parent = landscapeObj.transform;
                terrain.transform.position = position + new Vector3(500f * x, 0f, 500f * z);
                terrain.terrainData = new TerrainData();
                // 33 is 2^5 + 1, the power-of-two-plus-one form Unity heightmaps take. With a 500
                // m side, the samples are 500 / 32 = 15.625 m apart.
                terrain.terrainData.heightmapResolution = 33;
                terrain.terrainData.size = new Vector3(500f, 200f, 500f);
                terrain.terrainData.alphamapResolution = 32;
                // 64 × 64 detail cells in patches of 16, giving 4 × 4 patches per terrain.
                terrain.terrainData.SetDetailResolution(64, 16);
            }
        }
        return landscape;
    }

    /// <summary>
    /// A plain texture used between minHeight and maxHeight (0..1 of the terrain height)
    /// </summary>
    static LBTerrainTexture CreateTexture(string name, float minHeight, float maxHeight)
    {
        LBTerrainTexture terrainTexture = new LBTerrainTexture();
        terrainTexture.texture = new Texture2D(4, 4);
        terrainTexture.texture.name = name;
        // In Height mode the texture is used between minHeight and maxHeight, both normalised 0 to
        // 1 of the terrain height.
        terrainTexture.texturingMode = LBTerrainTexture.TexturingMode.Height;
        terrainTexture.minHeight = minHeight;
        terrainTexture.maxHeight = maxHeight;
        return terrainTexture;
    }
}
