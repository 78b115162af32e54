// Stand-in for Unity's engine API (UnityEngine.AudioSource): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// Plays a sound in the scene.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
    }
}
