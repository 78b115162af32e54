// Stand-in for Unity's engine API (UnityEngine.Mesh): only the members Landscape Builder calls, doing the real work on real data.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Colours and UV channels; the getters return copies.
    /// </summary>
    public sealed class Mesh : Object
    {
        Color[] colorArray = new Color[0];
        readonly List<Vector4>[] uvChannels = new List<Vector4>[8];

        public Color[] colors { get { return (Color[])colorArray.Clone(); } set { colorArray = (Color[])value.Clone(); } }

        /// <summary>
        /// The first UV channel, as (x, y).
        /// </summary>
        public Vector2[] uv
        {
            get { return uvChannels[0] == null ? new Vector2[0] : uvChannels[0].ConvertAll(v => new Vector2(v.x, v.y)).ToArray(); }
            set { uvChannels[0] = new List<Vector2>(value).ConvertAll(v => new Vector4(v.x, v.y, 0f, 0f)); }
        }

        /// <summary>
        /// Sets UV channel 0..7 to a copy of the values.
        /// </summary>
        public void SetUVs(int channel, List<Vector4> uvs) { uvChannels[channel] = new List<Vector4>(uvs); }

        /// <summary>
        /// Fills the list with UV channel 0..7 (empty when not set).
        /// </summary>
        public void GetUVs(int channel, List<Vector4> uvs)
        {
            uvs.Clear();
            if (uvChannels[channel] != null) { uvs.AddRange(uvChannels[channel]); }
        }
    }
}
