// Stand-in for Unity's engine API (UnityEngine.Material): only the members Landscape Builder calls, doing the real work on real data.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A shader and its property values, set and read by property name.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }

        /// <summary>
        /// A copy of the material with its shader, name and property values.
        /// </summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            floats.TryGetValue(name, out value);
            return value;
        }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        public Texture GetTexture(string name)
        {
            Texture value;
            textures.TryGetValue(name, out value);
            return value;
        }
    }
}
