// Stand-in of the Unity engine: Camera (plain: renders nothing; keeps its settings, and converts between world, viewport
// and screen points with a simple pinhole (or orthographic) projection from its transform and the Screen size).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float fixedAspect = float.NaN;

        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float depth { get; set; }

        public int cullingMask { get; set; } = -1;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        // The part of the screen (0..1) this camera draws into.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public RenderTexture targetTexture { get; set; }

        public RenderingPath renderingPath { get; set; }

        [Obsolete("Use allowHDR.")]
        public bool hdr { get; set; }

        public bool useOcclusionCulling { get; set; } = true;

        // Width over height of the pixels the camera draws into, unless set.
        public float aspect
        {
            get
            {
                if (!float.IsNaN(fixedAspect))
                    return fixedAspect;
                float h = PixelHeight;
                return h > 0f ? PixelWidth / h : 1f;
            }
            set { fixedAspect = value; }
        }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera != null && camera.enabled && camera.gameObject != null && camera.gameObject.tag == "MainCamera")
                        return camera;
                }
                return null;
            }
        }

        // The enabled cameras of the active objects.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera != null && camera.enabled)
                        cameras.Add(camera);
                }
                return cameras.ToArray();
            }
        }

        // Nothing is drawn.
        public void Render()
        {
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            Transform t = transform;
            if (t == null)
                return new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
            return t.position + t.forward * position.z + t.right * ((position.x * 2f - 1f) * halfWidth) + t.up * ((position.y * 2f - 1f) * halfHeight);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 offset = t == null ? position : position - t.position;
            float x = t == null ? offset.x : Vector3.Dot(offset, t.right);
            float y = t == null ? offset.y : Vector3.Dot(offset, t.up);
            float z = t == null ? offset.z : Vector3.Dot(offset, t.forward);
            float halfHeight = HalfHeightAt(z);
            float halfWidth = halfHeight * aspect;
            float vx = halfWidth != 0f ? (x / halfWidth + 1f) * 0.5f : 0.5f;
            float vy = halfHeight != 0f ? (y / halfHeight + 1f) * 0.5f : 0.5f;
            return new Vector3(vx, vy, z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewport(position));
        }

        // From the camera (its near plane when orthographic) through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewport(position);
            Vector3 onNearPlane = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane));
            Transform t = transform;
            if (orthographic || t == null)
                return new Ray(onNearPlane, t == null ? new Vector3(0f, 0f, 1f) : t.forward);
            // This ray starts at the camera's position, while Unity starts a perspective ray on
            // the near plane, pointing the same way.
            return new Ray(t.position, (onNearPlane - t.position).normalized);
        }

        private float PixelWidth
        {
            get { return (targetTexture != null ? targetTexture.width : Screen.width) * rect.width; }
        }

        private float PixelHeight
        {
            get { return (targetTexture != null ? targetTexture.height : Screen.height) * rect.height; }
        }

        private Vector3 ScreenToViewport(Vector3 position)
        {
            float fullWidth = targetTexture != null ? targetTexture.width : Screen.width;
            float fullHeight = targetTexture != null ? targetTexture.height : Screen.height;
            float w = PixelWidth;
            float h = PixelHeight;
            float vx = w != 0f ? (position.x - rect.x * fullWidth) / w : 0f;
            float vy = h != 0f ? (position.y - rect.y * fullHeight) / h : 0f;
            return new Vector3(vx, vy, position.z);
        }

        // Half the height of the view at a distance along the camera's forward axis.
        private float HalfHeightAt(float distance)
        {
            if (orthographic)
                return orthographicSize;
            return (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0) * distance;
        }
    }
}
