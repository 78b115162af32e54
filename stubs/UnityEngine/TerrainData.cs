// Stand-in for Unity's engine API (UnityEngine.TerrainData): only the members Landscape Builder calls, doing the real work on real data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The data of a terrain: heightmap [z, x] normalised 0..1, splat maps [z, x, layer], detail layers [z, x] and trees.
    /// </summary>
    public sealed class TerrainData : Object
    {
        float[,] heights = new float[33, 33];
        float[,,] alphamaps = new float[512, 512, 0];
        SplatPrototype[] splats = new SplatPrototype[0];
        DetailPrototype[] details = new DetailPrototype[0];
        readonly List<int[,]> detailLayers = new List<int[,]>();
        TreePrototype[] trees = new TreePrototype[0];
        TreeInstance[] instances = new TreeInstance[0];

        /// <summary>
        /// Heightmap samples along each side; setting it makes a new, flat heightmap.
        /// </summary>
        public int heightmapResolution { get { return heights.GetLength(0); } set { heights = new float[value, value]; } }

        public Vector3 size { get; set; } = new Vector3(32f, 1f, 32f);

        /// <summary>
        /// The size of one heightmap cell in metres, and the height of 1.
        /// </summary>
        public Vector3 heightmapScale { get { return new Vector3(size.x / (heightmapResolution - 1), size.y, size.z / (heightmapResolution - 1)); } }

        /// <summary>
        /// A copy of the heights, indexed [z - yBase, x - xBase].
        /// </summary>
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            float[,] result = new float[height, width];
            for (int z = 0; z < height; z++) { for (int x = 0; x < width; x++) { result[z, x] = heights[yBase + z, xBase + x]; } }
            return result;
        }

        /// <summary>
        /// Writes the heights [z, x] from (xBase, yBase), clamped to 0..1.
        /// </summary>
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int z = 0; z < heights.GetLength(0); z++)
            {
                for (int x = 0; x < heights.GetLength(1); x++) { this.heights[yBase + z, xBase + x] = Mathf.Clamp01(heights[z, x]); }
            }
        }

        /// <summary>
        /// Writes the heights as SetHeights does; only the level of detail would wait.
        /// </summary>
        public void SetHeightsDelayLOD(int xBase, int yBase, float[,] heights) { SetHeights(xBase, yBase, heights); }

        /// <summary>
        /// The bilinear height in metres at fractions x and y (along Z) of the terrain.
        /// </summary>
        public float GetInterpolatedHeight(float x, float y)
        {
            int last = heightmapResolution - 1;
            float column = Mathf.Clamp01(x) * last, row = Mathf.Clamp01(y) * last;
            int x0 = Math.Min((int)column, last - 1), z0 = Math.Min((int)row, last - 1);
            float near = heights[z0, x0] + (heights[z0, x0 + 1] - heights[z0, x0]) * (column - x0);
            float far = heights[z0 + 1, x0] + (heights[z0 + 1, x0 + 1] - heights[z0 + 1, x0]) * (column - x0);
            return (near + (far - near) * (row - z0)) * size.y;
        }

        /// <summary>
        /// The unit surface normal at fractions x and y (along Z), from the height differences one cell either side.
        /// </summary>
        public Vector3 GetInterpolatedNormal(float x, float y)
        {
            float step = 1f / (heightmapResolution - 1);
            float x0 = Math.Max(x - step, 0f), x1 = Math.Min(x + step, 1f), z0 = Math.Max(y - step, 0f), z1 = Math.Min(y + step, 1f);
            float slopeX = (GetInterpolatedHeight(x1, y) - GetInterpolatedHeight(x0, y)) / ((x1 - x0) * size.x);
            float slopeZ = (GetInterpolatedHeight(x, z1) - GetInterpolatedHeight(x, z0)) / ((z1 - z0) * size.z);
            float length = (float)Math.Sqrt(slopeX * slopeX + 1f + slopeZ * slopeZ);
            return new Vector3(-slopeX / length, 1f / length, -slopeZ / length);
        }

        /// <summary>
        /// The angle in degrees (0..90) between the surface normal and up.
        /// </summary>
        public float GetSteepness(float x, float y) { return (float)(Math.Acos(GetInterpolatedNormal(x, y).y) * 180.0 / Math.PI); }

        /// <summary>
        /// Splat map samples along each side; setting it makes new maps painted with the first layer.
        /// </summary>
        public int alphamapResolution { get { return alphamaps.GetLength(0); } set { alphamaps = NewAlphamaps(value, alphamapLayers); } }

        public int alphamapWidth { get { return alphamapResolution; } }

        public int alphamapHeight { get { return alphamapResolution; } }

        public int alphamapLayers { get { return alphamaps.GetLength(2); } }

        /// <summary>
        /// A copy of the splat maps, indexed [z - y, x - x, layer].
        /// </summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            float[,,] result = new float[height, width, alphamapLayers];
            for (int z = 0; z < height; z++)
            {
                for (int c = 0; c < width; c++) { for (int layer = 0; layer < alphamapLayers; layer++) { result[z, c, layer] = alphamaps[y + z, x + c, layer]; } }
            }
            return result;
        }

        /// <summary>
        /// Writes the splat maps [z, x, layer] from (x, y).
        /// </summary>
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            for (int z = 0; z < map.GetLength(0); z++)
            {
                for (int c = 0; c < map.GetLength(1); c++) { for (int layer = 0; layer < map.GetLength(2); layer++) { alphamaps[y + z, x + c, layer] = map[z, c, layer]; } }
            }
        }

        /// <summary>
        /// The textures of the splat map layers; setting them makes one map layer per texture (none for null).
        /// </summary>
        public SplatPrototype[] splatPrototypes
        {
            get { return Copy(splats); }
            set { splats = Copy(value); alphamaps = NewAlphamaps(alphamapResolution, splats.Length); }
        }

        static float[,,] NewAlphamaps(int resolution, int layers)
        {
            float[,,] maps = new float[resolution, resolution, layers];
            for (int z = 0; z < resolution && layers > 0; z++) { for (int x = 0; x < resolution; x++) { maps[z, x, 0] = 1f; } }
            return maps;
        }

        public int detailResolution { get; private set; } = 1024;

        public int detailWidth { get { return detailResolution; } }

        public int detailHeight { get { return detailResolution; } }

        /// <summary>
        /// Sets the detail samples along each side and clears the detail layers.
        /// </summary>
        public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
        {
            this.detailResolution = detailResolution;
            for (int layer = 0; layer < detailLayers.Count; layer++) { detailLayers[layer] = new int[detailResolution, detailResolution]; }
        }

        /// <summary>
        /// The grass and detail meshes; there is one detail layer per prototype.
        /// </summary>
        public DetailPrototype[] detailPrototypes
        {
            get { return Copy(details); }
            set
            {
                details = Copy(value);
                if (detailLayers.Count > details.Length) { detailLayers.RemoveRange(details.Length, detailLayers.Count - details.Length); }
                while (detailLayers.Count < details.Length) { detailLayers.Add(new int[detailResolution, detailResolution]); }
            }
        }

        /// <summary>
        /// A copy of a detail layer's densities, indexed [z - yBase, x - xBase].
        /// </summary>
        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            int[,] result = new int[height, width];
            for (int z = 0; z < height; z++) { for (int x = 0; x < width; x++) { result[z, x] = detailLayers[layer][yBase + z, xBase + x]; } }
            return result;
        }

        /// <summary>
        /// Writes a detail layer's densities [z, x] from (xBase, yBase).
        /// </summary>
        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
        {
            for (int z = 0; z < details.GetLength(0); z++) { for (int x = 0; x < details.GetLength(1); x++) { detailLayers[layer][yBase + z, xBase + x] = details[z, x]; } }
        }

        public TreePrototype[] treePrototypes { get { return Copy(trees); } set { trees = Copy(value); } }

        public TreeInstance[] treeInstances { get { return Copy(instances); } set { instances = Copy(value); } }

        /// <summary>
        /// Reloads the prototypes after their objects changed; nothing is cached from them here.
        /// </summary>
        public void RefreshPrototypes()
        {
        }

        static T[] Copy<T>(T[] array) { return array == null ? new T[0] : (T[])array.Clone(); }
    }
}
