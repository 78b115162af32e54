// Stand-in for Unity's engine API (UnityEngine.Behaviour): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// A component that can be enabled or disabled.
    /// </summary>
    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }
}
