// Stand-in for Unity's engine API (UnityEngine.ScriptableObject): only the members Landscape Builder calls, doing the real work on real data.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Base class of script data objects that live outside the scene.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
