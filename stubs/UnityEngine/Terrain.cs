// Stand-in for Unity's engine API (UnityEngine.Terrain): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// The terrain component: its TerrainData, material and neighbours.
    /// </summary>
    public sealed class Terrain : Behaviour
    {
        /// <summary>
        /// The kinds of material a terrain is drawn with.
        /// </summary>
        public enum MaterialType
        {
            BuiltInStandard,
            BuiltInLegacyDiffuse,
            BuiltInLegacySpecular,
            Custom
        }

        public TerrainData terrainData { get; set; }

        public MaterialType materialType { get; set; }

        public Material materialTemplate { get; set; }

        public Terrain leftNeighbor { get; private set; }

        public Terrain topNeighbor { get; private set; }

        public Terrain rightNeighbor { get; private set; }

        public Terrain bottomNeighbor { get; private set; }

        public void SetNeighbors(Terrain left, Terrain top, Terrain right, Terrain bottom)
        {
            leftNeighbor = left;
            topNeighbor = top;
            rightNeighbor = right;
            bottomNeighbor = bottom;
        }

        /// <summary>
        /// Rebuilds the level of detail after SetHeightsDelayLOD; the heights here are already in place, and no LOD is kept.
        /// </summary>
        public void ApplyDelayedHeightmapModification()
        {
        }
    }
}
