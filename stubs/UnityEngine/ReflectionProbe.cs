// Stand-in for Unity's engine API (UnityEngine.ReflectionProbe): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// Captures the surroundings for reflections.
    /// </summary>
    public sealed class ReflectionProbe : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}
