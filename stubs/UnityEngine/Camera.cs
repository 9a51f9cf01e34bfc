// Stand-in for the Unity engine (UnityEngine): Camera (kept values, simple screen/world mapping; renders nothing) and CameraClearFlags.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        private float _aspect = -1f;

        public float orthographicSize = 5f;
        public bool orthographic;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = Color.black;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object found in EngineHost.FindActive(typeof(Camera)))
                {
                    Camera camera = (Camera)found;
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); }
        }

        public float aspect
        {
            get { return _aspect > 0f ? _aspect : pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
            set { _aspect = value; }
        }

        public void ResetAspect()
        {
            _aspect = -1f;
        }

        public void ResetProjectionMatrix()
        {
        }

        public void ResetWorldToCameraMatrix()
        {
        }

        public void CopyFrom(Camera other)
        {
            orthographicSize = other.orthographicSize;
            orthographic = other.orthographic;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            rect = other.rect;
            targetTexture = other.targetTexture;
            _aspect = other._aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>Half the view's height at the given distance in front of the camera.</summary>
        private float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half * aspect, (position.y * 2f - 1f) * half, position.z);
            return transform.TransformPoint(Vector3.Scale(local, Inverse(transform.lossyScale)));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Vector3.Scale(transform.InverseTransformPoint(position), transform.lossyScale);
            float half = HalfHeight(local.z);
            if (half == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(local.x / (half * aspect) * 0.5f + 0.5f, local.y / half * 0.5f + 0.5f, local.z);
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

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(pixelWidth == 0 ? 0f : position.x / pixelWidth, pixelHeight == 0 ? 0f : position.y / pixelHeight, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewportPoint(position);
            Vector3 near = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, farClipPlane));
            return new Ray(near, far - near);
        }

        private static Vector3 Inverse(Vector3 scale)
        {
            return new Vector3(scale.x == 0f ? 0f : 1f / scale.x, scale.y == 0f ? 0f : 1f / scale.y, scale.z == 0f ? 0f : 1f / scale.z);
        }
    }
}
