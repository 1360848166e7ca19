// Stand-in for UnityEngine.Camera: Camera.main and a plain perspective projection from the transform, fieldOfView and Screen size.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Vertical field of view in degrees.</summary>
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField] public int cullingMask { get; set; } = -1;

        /// <summary>The first enabled camera on an active GameObject tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsByType<Camera>(FindObjectsSortMode.None))
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>
        /// Pixels from the bottom-left of the full screen (Screen.width x Screen.height); z is the
        /// distance in front of the camera along its forward axis (negative behind it).
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = local.z;
            float d = Mathf.Abs(depth) < 1e-6f ? (depth < 0f ? -1e-6f : 1e-6f) : depth;
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            float nx = local.x / (d * halfHeight * aspect);
            float ny = local.y / (d * halfHeight);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, depth);
        }
    }
}
