// Stand-in for the Unity engine (UnityEngine): Camera (kept values and a plain screen/world mapping; renders nothing).
namespace UnityEngine
{
    /// <summary>
    /// Maps points as a camera looking down its forward axis: orthographic views (the game sets orthographicSize) span
    /// 2 * orthographicSize in height; the pixel size is the target texture's, else the screen's.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Fixed here, while a Unity camera has settable nearClipPlane and farClipPlane that start
        /// at these values.
        /// </summary>
        private const float NearClipPlane = 0.3f;
        private const float FarClipPlane = 1000f;

        private float _aspect = -1f;

        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object found in EngineHost.FindActive(typeof(Camera)))
                {
                    Camera camera = (Camera)found;
                    if (camera.enabled && camera.gameObject.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        private float Aspect
        {
            get { return _aspect > 0f ? _aspect : pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
        }

        public void ResetAspect()
        {
            _aspect = -1f;
        }

        /// <summary>
        /// Does nothing in this stub, which keeps no projection matrix, while Unity makes the
        /// projection follow the camera's own settings again.
        /// </summary>
        public void ResetProjectionMatrix()
        {
        }

        public void ResetWorldToCameraMatrix()
        {
        }

        public void CopyFrom(Camera other)
        {
            orthographicSize = other.orthographicSize;
            targetTexture = other.targetTexture;
            _aspect = other._aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>
        /// This stub has no perspective mode: every point is mapped as an orthographic view, while
        /// a Unity camera that isn't orthographic maps through its field of view.
        /// </summary>
        private Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x * 2f - 1f) * orthographicSize * Aspect, (position.y * 2f - 1f) * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (orthographicSize == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(local.x / (orthographicSize * Aspect) * 0.5f + 0.5f, local.y / orthographicSize * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
        }

        private Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(pixelWidth == 0 ? 0f : position.x / pixelWidth, pixelHeight == 0 ? 0f : position.y / pixelHeight, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewportPoint(position);
            Vector3 near = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, NearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, FarClipPlane));
            return new Ray(near, far - near);
        }
    }
}
