// Part of the engine stand-in (replaces Unity): Camera, which keeps its settings, projects points and rays with real math and draws nothing.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float fieldOfViewValue = 60f;
        [SerializeField] private float nearClipPlaneValue = 0.3f;
        [SerializeField] private float farClipPlaneValue = 1000f;
        // Set by the scene (the host) for an orthographic camera, as the engine's inspector does.
        [SerializeField] private bool orthographic;
        [SerializeField] private float orthographicSizeValue = 5f;
        [SerializeField] private Rect rectValue = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private int cullingMaskValue = -1;
        [SerializeField] private RenderTexture targetTextureValue;
        [SerializeField] private bool layerCullSphericalValue;
        [SerializeField] private float[] layerCullDistancesValue = new float[32];
        private DepthTextureMode depthTextureModeValue;

        // The camera that main last found, kept while it still qualifies: the engine too keeps it at hand.
        private static Camera mainCamera;

        /// <summary>The first enabled camera tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                if (mainCamera != null && mainCamera.isActiveAndEnabled && mainCamera.CompareTag("MainCamera"))
                {
                    return mainCamera;
                }
                mainCamera = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        mainCamera = camera;
                        break;
                    }
                }
                return mainCamera;
            }
        }

        public float fieldOfView
        {
            get { return fieldOfViewValue; }
            set { fieldOfViewValue = value; }
        }

        public float farClipPlane
        {
            get { return farClipPlaneValue; }
            set { farClipPlaneValue = value; }
        }

        public float orthographicSize
        {
            get { return orthographicSizeValue; }
            set { orthographicSizeValue = value; }
        }

        public Rect rect
        {
            get { return rectValue; }
            set { rectValue = value; }
        }

        public int cullingMask
        {
            get { return cullingMaskValue; }
            set { cullingMaskValue = value; }
        }

        public RenderTexture targetTexture
        {
            get { return targetTextureValue; }
            set { targetTextureValue = value; }
        }

        public DepthTextureMode depthTextureMode
        {
            get { return depthTextureModeValue; }
            set { depthTextureModeValue = value; }
        }

        public bool layerCullSpherical
        {
            get { return layerCullSphericalValue; }
            set { layerCullSphericalValue = value; }
        }

        public float[] layerCullDistances
        {
            get { return (float[])layerCullDistancesValue.Clone(); }
            set { layerCullDistancesValue = (float[])value.Clone(); }
        }

        /// <summary>Renders the camera once: the stand-in draws nothing.</summary>
        public void Render() { }

        // Projection ----------------------------------------------------------------------

        // The whole target in pixels: the render texture, else the screen.
        private Vector2 TargetSize()
        {
            return targetTextureValue != null
                ? new Vector2(targetTextureValue.width, targetTextureValue.height)
                : new Vector2(Screen.width, Screen.height);
        }

        private Rect PixelRect()
        {
            Vector2 size = TargetSize();
            float xMin = Mathf.Clamp01(rectValue.x), yMin = Mathf.Clamp01(rectValue.y);
            float xMax = Mathf.Clamp01(rectValue.x + rectValue.width), yMax = Mathf.Clamp01(rectValue.y + rectValue.height);
            return new Rect(xMin * size.x, yMin * size.y, (xMax - xMin) * size.x, (yMax - yMin) * size.y);
        }

        private float Aspect()
        {
            Rect pixels = PixelRect();
            return pixels.height > 0f ? pixels.width / pixels.height : 1f;
        }

        // Half the view's height and width at one unit in front of the camera (perspective), or in units (orthographic).
        private Vector2 HalfExtents()
        {
            float halfHeight = orthographic ? orthographicSizeValue : (float)System.Math.Tan(fieldOfViewValue * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * Aspect(), halfHeight);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents();
            float depth = orthographic ? 1f : local.z;
            return new Vector3(
                (local.x / (depth * half.x) + 1f) * 0.5f,
                (local.y / (depth * half.y) + 1f) * 0.5f,
                local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            Rect pixels = PixelRect();
            return new Vector3(pixels.x + viewport.x * pixels.width, pixels.y + viewport.y * pixels.height, viewport.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector2 half = HalfExtents();
            float x = (position.x * 2f - 1f) * half.x;
            float y = (position.y * 2f - 1f) * half.y;
            Quaternion rotation = transform.rotation;
            if (orthographic)
            {
                return new Ray(transform.position + rotation * new Vector3(x, y, nearClipPlaneValue), rotation * Vector3.forward);
            }
            Vector3 direction = new Vector3(x, y, 1f);
            // The ray starts on the near clip plane, as the engine's does.
            return new Ray(transform.position + rotation * (direction * nearClipPlaneValue), rotation * direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect pixels = PixelRect();
            Vector3 viewport = new Vector3(
                pixels.width > 0f ? (position.x - pixels.x) / pixels.width : 0f,
                pixels.height > 0f ? (position.y - pixels.y) / pixels.height : 0f,
                position.z);
            return ViewportPointToRay(viewport);
        }
    }
}
