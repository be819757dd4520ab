// Stand-in for UnityEngine.Camera (plain orthographic mapping between screen pixels and world units), LayerMask and Gizmos.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Depth = 3
    }

    public partial class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight); } }

        static IEnumerable<Camera> Live()
        {
            return Engine.AllLiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled);
        }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main { get { return Live().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); } }

        float UnitsPerPixel { get { return pixelHeight == 0 ? 0f : orthographicSize * 2f / pixelHeight; } }

        /// <summary>
        /// Maps orthographically even when orthographic is false, unlike Unity, which projects
        /// through the perspective frustum then.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = UnitsPerPixel;
            Vector3 local = new Vector3((p.x - pixelRect.x - pixelWidth / 2f) * k, (p.y - pixelRect.y - pixelHeight / 2f) * k, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float k = UnitsPerPixel;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            return new Vector3(k == 0f ? 0f : local.x / k + pixelWidth / 2f + pixelRect.x, k == 0f ? 0f : local.y / k + pixelHeight / 2f + pixelRect.y, local.z);
        }
    }

    public partial struct LayerMask
    {
        static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static string LayerToName(int layer)
        {
            if (layer >= 0 && layer < _names.Length) return _names[layer];
            return "";
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
                if (!string.IsNullOrEmpty(layerName) && LayerToName(i) == layerName) return i;
            return -1;
        }
    }

    public static partial class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        /// <summary>
        /// Draws nothing in this stub; Unity draws a wireframe box in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
