// Stand-in for Unity's engine API (UnityEngine.Camera): only the members Landscape Builder calls, doing the real work on real data.
namespace UnityEngine
{
    /// <summary>
    /// A camera component; the main one is found by its tag.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float farClipPlane { get; set; } = 1000f;

        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>
        /// The first enabled camera on an active GameObject tagged "MainCamera", or null.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject gameObject in GameObject.scene)
                {
                    Camera camera = gameObject.tag == "MainCamera" && gameObject.activeInHierarchy ? gameObject.GetComponent<Camera>() : null;
                    if (camera != null && camera.enabled) { return camera; }
                }
                return null;
            }
        }
    }
}
