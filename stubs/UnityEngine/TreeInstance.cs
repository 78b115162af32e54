// Stand-in for Unity's engine API (UnityEngine.TreeInstance): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// One tree on a terrain; the position is a fraction 0..1 of the terrain size.
    /// </summary>
    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale;
        public float heightScale;
        public float rotation;
        public Color32 color;
        public Color32 lightmapColor;
        public int prototypeIndex;
    }
}
