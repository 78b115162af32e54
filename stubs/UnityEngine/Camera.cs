// Stand-in for Unity's engine API (UnityEngine.Camera): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// A camera component; the main one is found by its tag.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float farClipPlane { get; set; } = 1000f;

        /// <summary>
        /// The first enabled camera on a GameObject tagged "MainCamera", or null.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject gameObject in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera camera = gameObject.GetComponent<Camera>();
                    if (camera != null && camera.enabled) { return camera; }
                }
                return null;
            }
        }
    }
}
