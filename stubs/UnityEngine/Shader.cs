// Stand-in for Unity's engine API (UnityEngine.Shader): only the members Landscape Builder calls, doing the real work on real data.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A shader, known by its name.
    /// </summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader()
        {
        }

        /// <summary>
        /// The shader with that name (the same object for the same name).
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader)) { shaders[name] = shader = new Shader { name = name }; }
            return shader;
        }
    }
}
