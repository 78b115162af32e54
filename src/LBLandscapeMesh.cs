using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A mesh or prefab of the landscape and the rules that say where it is placed on the terrains
/// </summary>
public class LBLandscapeMesh
{
    /// <summary>How the places for the mesh are chosen</summary>
    public enum MeshPlacingMode
    {
        /// <summary>
        /// Members take the implicit values 0 to 5 in this order. Inserting or reordering one
        /// changes the integer behind every later member and anything stored as that integer.
        /// </summary>
        Height,
        Inclination,
        HeightAndInclination,
        ConstantInfluence,
        Map,
        HeightInclinationMap
    }

    /// <summary>Best placement tries more places for each mesh; fastest placement tries one</summary>
    public enum MeshPlacementSpeed
    {
        /// <summary>
        /// BestPlacement is 0 and FastestPlacement is 1 by declaration order. Adding a member in
        /// between shifts these values.
        /// </summary>
        BestPlacement,
        FastestPlacement
    }

    /// <summary>The mesh (when no prefab is used)</summary>
    public Mesh mesh;
    /// <summary>Place the prefab instead of the mesh</summary>
    public bool usePrefab;
    /// <summary>The prefab</summary>
    public GameObject prefab;
    /// <summary>Most meshes placed per square kilometre</summary>
    public int maxMeshes = 100;
    /// <summary>How the places for the mesh are chosen</summary>
    public MeshPlacingMode meshPlacingMode = MeshPlacingMode.HeightAndInclination;
    /// <summary>Lowest height, normalised 0-1 of the terrain height</summary>
    public float minHeight = 0f;
    /// <summary>Highest height, normalised 0-1 of the terrain height</summary>
    public float maxHeight = 1f;
    /// <summary>Lowest inclination in degrees</summary>
    public float minInclination = 0f;
    /// <summary>Highest inclination in degrees</summary>
    public float maxInclination = 30f;
    /// <summary>Closest distance in metres to other meshes</summary>
    public float minProximity = 10f;
    /// <summary>Trees closer than this distance in metres are removed</summary>
    public float minTreeProximity = 5f;
    /// <summary>Remove the grass around the mesh</summary>
    public bool removeGrass = true;
    /// <summary>Grass closer than this distance in metres (times the scale) is removed</summary>
    public float minGrassProximity = 2f;
    /// <summary>Break up the placement with noise</summary>
    public bool useNoise;
    /// <summary>Size in metres of the noise</summary>
    public float noiseTileSize = 100f;
    /// <summary>Offset of the noise (set when placing)</summary>
    public float noiseOffset;
    /// <summary>Share 0-1 of the noise where meshes are placed</summary>
    public float meshPlacementCutoff = 0.65f;
    /// <summary>Smallest scale</summary>
    public float minScale = 1f;
    /// <summary>Largest scale</summary>
    public float maxScale = 1f;
    /// <summary>Offset in metres of the mesh (scaled with it)</summary>
    public Vector3 offset = Vector3.zero;
    /// <summary>Align the mesh to the terrain normal</summary>
    public bool isTerrainAligned;
    /// <summary>Pick a random rotation around Y</summary>
    public bool randomiseYRotation = true;
    /// <summary>Rotation around Y in degrees when it is not random</summary>
    public float fixedYRotation = 0f;
    /// <summary>Rotation around X in degrees</summary>
    public float XRotation = 0f;
    /// <summary>Rotation around Z in degrees</summary>
    public float ZRotation = 0f;
    /// <summary>Flatten the terrain under the mesh</summary>
    public bool isTerrainFlattened;
    /// <summary>Height offset in metres of the flattened terrain</summary>
    public float flattenHeightOffset = 0f;
    /// <summary>Distance in metres around the mesh that is flattened</summary>
    public float flattenDistance = 2f;
    /// <summary>Blend rate of the flattened edge</summary>
    public float flattenBlendRate = 0.5f;
    /// <summary>Place the mesh in clusters</summary>
    public bool isClustered;
    /// <summary>Half the size in metres of a cluster</summary>
    public float clusterDistance = 10f;
    /// <summary>Density 0-1 of a cluster</summary>
    public float clusterDensity = 0.5f;
    /// <summary>Spacing in metres of the cluster grid</summary>
    public float clusterResolution = 1f;
    /// <summary>Combine the meshes into the terrain mesh controller</summary>
    public bool isCombineMesh;
    /// <summary>Collide with the combined meshes instead (the colliders of the prefab instances are removed)</summary>
    public bool isCreateCollider;
    /// <summary>Remove prefab instances left with no components after combining</summary>
    public bool isRemoveEmptyGameObjects = true;
    /// <summary>The map texture for the Map modes</summary>
    public Texture2D map;
    /// <summary>The colour matched in the map</summary>
    public Color mapColour = Color.white;
    /// <summary>Tolerance 0-255 of the map colour match</summary>
    public int mapTolerance = 1;
    /// <summary>Invert the map match</summary>
    public bool mapInverse;
    /// <summary>The map holds a path whose edge pixels blend</summary>
    public bool mapIsPath;
    /// <summary>Curve from the map colour match (0-1) to the influence (0-1)</summary>
    public AnimationCurve mapToleranceBlendCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    /// <summary>Leave the mesh out</summary>
    public bool isDisabled;
    /// <summary>Filters that restrict where the mesh is placed</summary>
    public List<LBFilter> filterList = new List<LBFilter>();
}
