// Stand-in for Unity's engine API (UnityEngine.MonoBehaviour): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// Base class of script components.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
    }
}
